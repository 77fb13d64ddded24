// The toolkit this library was written against as MireRa.NetTask.Common is BelraTro.MireRa.Communication.Toolkit.
global using BelraTro.MireRa.Communication.Toolkit.Net;
global using BelraTro.MireRa.Communication.Toolkit.Synchronization;
global using BelraTro.MireRa.Communication.Toolkit.Timer;
global using BelraTro.MireRa.Communication.Toolkit.Win32Wrapper;
global using IPEndPointHelper = BelraTro.MireRa.Communication.Toolkit.Extension.IPEndPointExtension;
