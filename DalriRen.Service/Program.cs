using System.ServiceProcess;

namespace DalriRen.Service
{
    internal static class Program
    {
        private static void Main()
        {
            ServiceBase.Run(new VpnService());
        }
    }
}
