/*
 * Runs a WireGuard tunnel on Windows. It writes a config file from Properties and hands it to the
 * WireGuard executable as a tunnel service. It then watches network address changes to learn when
 * the tunnel adapter comes up or goes away. Dial only writes the file and installs the service;
 * the connected state is reported later from NetworkChange_NetworkAddressChanged, which records
 * the adapter index that the route and metric commands use. In selected-apps-only mode, connect
 * and disconnect also change a default route and an interface metric through route and PowerShell.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Net.NetworkInformation;
using VPN.Common;
using VPN.Common.EventArgs;
using VPN.Common.Helpers;
using System.Threading.Tasks;

namespace VPN.WireGuard
{
    internal class WireGuardConfiguration : VpnConfiguration
    {
        #region Parameters
        private const string WireGuardProcessName = "WireGuard";
        /// <summary>
        /// The adapter name is AdapterName with "WireGuard" appended, so "Home" gives
        /// "HomeWireGuard". The uninstall command passes this name, and the adapter lookup matches
        /// it as a name prefix.
        /// </summary>
        private string WireGuardAdapterName => AdapterName + WireGuardProcessName;
        private const string PARAM_installtunnelservice = "/installtunnelservice";
        private const string PARAM_uninstalltunnelservice = "/uninstalltunnelservice";
        #endregion
        /// <summary>
        /// This is null until the tunnel adapter is seen up; the route and metric commands format
        /// it in as it stands.
        /// </summary>
        private int? AdapterIndex { get; set; }
        /// <summary>
        /// This flag makes the address-change handler report connect once per up transition, and
        /// report an abrupt drop only after a connect.
        /// </summary>
        private bool IsConnected { get; set; }

        #region Connection
        private void PrepareWireguardConfig()
        {
            StringBuilder wgConfig = new StringBuilder();
            wgConfig.AppendLine("[Interface]");
            wgConfig.AppendLine("PrivateKey = " + Properties.InterfaceKey);
            wgConfig.AppendLine("Address = " + Properties.InterfaceIP + "/32");
            wgConfig.AppendLine("DNS = " + Properties.AdBlockDNS);

            if (AllowSelectedAppsOnly)
            {
                // Table = off tells WireGuard not to add its own routes, so the default route
                // added once connected does the routing instead.
                wgConfig.AppendLine("Table = off");
            }
            wgConfig.AppendLine("");
            wgConfig.AppendLine("[Peer]");
            wgConfig.AppendLine("PublicKey = " + Properties.WireGuardKey);
            // All IPv4 traffic may go through the peer, and the endpoint port is fixed at 51820.
            wgConfig.AppendLine("AllowedIPs = 0.0.0.0/0");
            wgConfig.AppendLine("Endpoint = " + Properties.HostAddress + ":51820");

            // This overwrites any earlier file at the path, and the text written includes the
            // private key.
            File.WriteAllText( Properties.WireGuardConfigFilePath, wgConfig.ToString());
        }

        private void InstallTunnelService()
        {
            HelperMethods.StartProcess("\"" + Properties.WireGuardExePath + "\"", PARAM_installtunnelservice + " \"" + Properties.WireGuardConfigFilePath + "\"");
        }

        /// <summary>
        /// This method will be called only if split tunneling is enabled to add default route to split tunneling adapter
        /// </summary>
        private void AddSplitTunnelingRoute()
        {
            HelperMethods.StartProcess("route", string.Format("add 0.0.0.0 mask 0.0.0.0 0.0.0.0 IF {0} metric 9999",AdapterIndex));
        }

        private void DeleteSplitTunnelingRoute()
        {
            HelperMethods.StartProcess("route", string.Format("delete 0.0.0.0 mask 0.0.0.0 0.0.0.0 if {0} metric 9999", AdapterIndex));
        }

        private void SetInterfaceMetric()
        {
            HelperMethods.StartProcess("powershell", string.Format("Set-NetIPInterface -InterfaceIndex {0} -InterfaceMetric 9999", AdapterIndex));
        }

        private void UninstallTunnelService()
        {
            // Uninstall takes the tunnel name, while install takes the config file path.
            HelperMethods.StartProcess("\"" + Properties.WireGuardExePath + "\"", PARAM_uninstalltunnelservice + " " + WireGuardAdapterName);
        }
        #endregion

        #region PublicMethods
        public override void Dial()
        {
            PrepareWireguardConfig();
            // This returns without waiting for the tunnel to come up; success shows up later as an
            // address change seen by the registered handler.
            InstallTunnelService();
        }

        protected override void PerformConnectedActions()
        {
            base.PerformConnectedActions();
            if (AllowSelectedAppsOnly)
            {
                AddSplitTunnelingRoute();
                SetInterfaceMetric();
                AddSplitTunnelingApplications(Properties.SplitTunnelingApps);
            }

            // The file is removed once connected. Disconnect removes it again, which covers dials
            // that never connected.
            File.Delete(Properties.WireGuardConfigFilePath);
        }

        public override void RequestDisconnect()
        {
            // If no WireGuard process is running, nothing is torn down and no disconnected event
            // is raised.
            if (!HelperMethods.IsProcessRunning(WireGuardProcessName))
            {
                return;
            }
            Disconnect();

            // This passes true where the abrupt-drop path in the handler passes false.
            Listener.OnDisconnected(new DisconnectedEventArgs(Properties,true, IsIKSEnabled));
        }

        protected override void PerformDisconnectedActions()
        {
            base.PerformDisconnectedActions();
            if (AllowSelectedAppsOnly)
            {
                DeleteSplitTunnelingRoute();
                SetInterfaceMetric();
            }
        }

        private void Disconnect()
        {
            // Unsubscribing first keeps the adapter going down from reaching the handler and being
            // reported as an abrupt drop.
            UnRegisterNetworkChange();
            UninstallTunnelService();
            // The config holds the private key, so a cancelled dial must not leave it behind.
            File.Delete(Properties.WireGuardConfigFilePath);

            // The disconnected actions run about one second later in a continuation, so this
            // method returns before they run.
            Task.Delay(1000).GetAwaiter().OnCompleted(() =>
            {
                PerformDisconnectedActions();
            });
        }

        public override void RequestCancel()
        {
            Disconnect();
            Listener.OnCancelled(new DisconnectedEventArgs(Properties, true, false));
        }

        public override void RegisterNetworkChange()
        {
            NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
        }

        public override void UnRegisterNetworkChange()
        {
            NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Any address change on any adapter lands here; only a change of the tunnel adapter's
        /// state, up or down, is reported.
        /// </summary>
        private void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            // With no network available, address changes are ignored, and neither connect nor drop
            // is reported.
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                var netInterfaces = NetworkInterface.GetAllNetworkInterfaces()
                                          .Where(x => x.NetworkInterfaceType != NetworkInterfaceType.Loopback && x.OperationalStatus == OperationalStatus.Up &&
                                          x.Name.StartsWith(WireGuardAdapterName));
                if (netInterfaces != null && netInterfaces.Any())
                {
                    if (IsConnected)
                        return;
                    IsConnected = true;
                    // The index stays null if the adapter has no IPv4 properties.
                    AdapterIndex = netInterfaces.FirstOrDefault().GetIPProperties()?.GetIPv4Properties()?.Index;

                    UpdateConnectedIP(netInterfaces.FirstOrDefault());
                    PerformConnectedActions();
                    Listener.OnConnected(new ConnectedEventArgs(Properties));
                }
                else if (IsConnected)
                {
                    //Abrupt disconnection
                    IsConnected = false;
                    // On a drop the listener is told first and the disconnected actions follow,
                    // unlike Disconnect, which schedules the actions before RequestDisconnect
                    // notifies.
                    IsConnectionDropped = true;
                    Listener.OnDisconnected(new DisconnectedEventArgs(Properties, false, IsIKSEnabled));
                    PerformDisconnectedActions();
                }
            }
        }
        #endregion
    }
}
