namespace VPN.RAS
{
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Threading.Tasks;
    using VPN.Common;
    using VPN.Common.EventArgs;
    using VPN.Common.Helpers;

    /// <summary>
    /// Dials IKEv2, L2TP and PPTP with Windows' own tools: PowerShell's Add-VpnConnection creates
    /// the phone-book entry, rasdial dials it and hangs it up. Outcomes reach Listener as for the
    /// other protocols.
    /// </summary>
    internal class RasConfiguration : VpnConfiguration
    {
        private string EntryName => AdapterName + "RAS";
        private bool IsConnected { get; set; }
        private bool IsCancelled { get; set; }

        private string TunnelType
        {
            get
            {
                switch (Properties.Protocol.ToUpperInvariant())
                {
                    case "IKEV2": return "Ikev2";
                    case "L2TP": return "L2tp";
                    default: return "Pptp";
                }
            }
        }

        #region Dial

        /// <summary>
        /// Replaces the entry, then dials it off the caller's thread: rasdial waits until the
        /// connection is up or has failed, and its exit code is the Remote Access error.
        /// </summary>
        public override void Dial()
        {
            var authentication = TunnelType == "Ikev2" ? "Eap" : "MSChapv2";
            var createEntry = $"Get-VpnConnection -Name '{EntryName}' -ErrorAction SilentlyContinue | Remove-VpnConnection -Force; " +
                $"Add-VpnConnection -Name '{EntryName}' -ServerAddress '{Properties.HostAddress}' -TunnelType {TunnelType} " +
                $"-AuthenticationMethod {authentication} -SplitTunneling:${AllowSelectedAppsOnly.ToString().ToLower()} -Force";

            Task.Run(() =>
            {
                HelperMethods.StartProcess("powershell", "-NoProfile -Command \"" + createEntry + "\"")?.WaitForExit();
                var rasdial = HelperMethods.StartProcess("rasdial", $"\"{EntryName}\" \"{Credentials.Username}\" \"{Credentials.Password}\"");
                rasdial?.WaitForExit();
                if (IsCancelled)
                    return;
                if (rasdial?.ExitCode == 0)
                {
                    IsConnected = true;
                    UpdateConnectedIP(GetAdapter());
                    PerformConnectedActions();
                    Listener.OnConnected(new ConnectedEventArgs(Properties));
                }
                else
                {
                    Listener.OnDialError(new ErrorEventArgs(Properties, rasdial == null ? "Unable to start rasdial" : "Remote Access error " + rasdial.ExitCode));
                }
            });
        }

        protected override void PerformConnectedActions()
        {
            base.PerformConnectedActions();
            if (AllowSelectedAppsOnly)
            {
                AddSplitTunnelingApplications(Properties.SplitTunnelingApps);
            }
        }

        private NetworkInterface GetAdapter()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(x => x.OperationalStatus == OperationalStatus.Up && x.Name == EntryName);
        }

        #endregion

        #region Disconnect & Cancel

        public override void RequestDisconnect()
        {
            Disconnect();
            Listener.OnDisconnected(new DisconnectedEventArgs(Properties, true, IsIKSEnabled));
        }

        public override void RequestCancel()
        {
            IsCancelled = true;
            Disconnect();
            Listener.OnCancelled(new DisconnectedEventArgs(Properties, true, false));
        }

        private void Disconnect()
        {
            UnRegisterNetworkChange();
            IsConnected = false;
            HelperMethods.StartProcess("rasdial", $"\"{EntryName}\" /disconnect")?.WaitForExit();
            PerformDisconnectedActions();
        }

        /// <summary>
        /// Hangs up every Remote Access connection, not only this entry.
        /// </summary>
        public override void ForceDisconnectAll()
        {
            HelperMethods.StartProcess("rasdial", "/disconnect")?.WaitForExit();
        }

        #endregion

        #region Network Change Listener

        public override void RegisterNetworkChange()
        {
            NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
        }

        public override void UnRegisterNetworkChange()
        {
            NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
        }

        /// <summary>
        /// Once connected, losing the entry's adapter counts as a dropped connection.
        /// </summary>
        private void NetworkChange_NetworkAddressChanged(object sender, System.EventArgs e)
        {
            if (!IsConnected || !NetworkInterface.GetIsNetworkAvailable())
                return;
            var adapter = GetAdapter();
            if (adapter != null)
            {
                UpdateConnectedIP(adapter);
            }
            else
            {
                IsConnected = false;
                IsConnectionDropped = true;
                Listener.OnDisconnected(new DisconnectedEventArgs(Properties, false, IsIKSEnabled));
                PerformDisconnectedActions();
            }
        }

        #endregion
    }
}
