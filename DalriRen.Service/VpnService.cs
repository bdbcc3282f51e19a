using DalriRen.Common.Enums;
using DalriRen.Common.Helpers;
using Microsoft.Owin.Hosting;
using Owin;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceProcess;
using VPN;

namespace DalriRen.Service
{
    /// <summary>
    /// The Windows service that owns the one VpnManager. The app reaches it through ServiceHub on a
    /// local port written to Constants.ServicePortFilePath, and through custom commands.
    /// </summary>
    public class VpnService : ServiceBase
    {
        private const string AdapterName = "DalriRen";

        internal static VpnManager VpnManager { get; private set; }

        /// <summary>
        /// The token a client must send to ServiceHub, new for each run of the service.
        /// </summary>
        public static string AuthToken { get; } = Guid.NewGuid().ToString("N");

        private IDisposable Host { get; set; }

        public VpnService()
        {
            ServiceName = Constants.ServiceName;
            VpnManager = new VpnManager(new ClientsEventListener(), AdapterName);
        }

        protected override void OnStart(string[] args)
        {
            var port = GetFreePort();
            Host = WebApp.Start($"http://localhost:{port}", app => app.MapSignalR());
            Directory.CreateDirectory(Path.GetDirectoryName(Constants.ServicePortFilePath));
            File.WriteAllText(Constants.ServiceTokenFilePath, AuthToken);
            File.WriteAllText(Constants.ServicePortFilePath, port.ToString());
        }

        protected override void OnStop()
        {
            VpnManager.DisconnectVpn();
            Host?.Dispose();
            File.Delete(Constants.ServicePortFilePath);
            File.Delete(Constants.ServiceTokenFilePath);
        }

        protected override void OnCustomCommand(int command)
        {
            switch ((ServiceCommand)command)
            {
                case ServiceCommand.DisconnectVpn:
                    VpnManager.DisconnectVpn();
                    break;
                case ServiceCommand.CancelVpnConnection:
                    VpnManager.CancelVpnConnection();
                    break;
                case ServiceCommand.DisableIKS:
                    VpnManager.DisableIKS();
                    break;
            }
        }

        private static int GetFreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
