// The Toolkit's logger namespace: LocalNetworkHelper and LocalNetworkExtendHelper import it but call nothing in it.
namespace BelraTro.MireRa.Communication.Toolkit.Logger
{
}
