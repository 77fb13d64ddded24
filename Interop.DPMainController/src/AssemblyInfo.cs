using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;

// アセンブリに関する属性を設定します。
[assembly: System.Reflection.AssemblyTitle("Interop.DPMainController")]
[assembly: System.Reflection.AssemblyProduct("Interop.DPMainController")]
