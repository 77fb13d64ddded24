using System.Security.Principal;

namespace MireRa.Core
{
    /// <summary>
    /// Checks of the rights the program runs with (PPTManage only kills PowerPoint when it may).
    /// </summary>
    public static class DllRegister
    {
        public static bool IsAdministrator()
        {
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
