using System.ServiceProcess;

namespace WindowsServiceHost
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        static void Main()
        {
            // Hands the single service to the service control manager; returns only after the
            // service stops.
            ServiceBase.Run(new ServiceBase[]
            {
                new ICService()
            }); 
        }
    }
}
