using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using VPN.Common.Enums;
using VPN.Common.Helpers;
using VPN.Common.Interfaces;
using VPN.Common.Models;

namespace VPN.Common
{
    /// <summary>
    /// Base of every protocol's configuration: it holds the inputs and the listener, checks them
    /// before a dial, and owns what all protocols share, the per-application split tunnelling and
    /// the internet kill switch. Both are Windows Firewall settings made through netsh.
    /// </summary>
    public abstract class VpnConfiguration
    {
        private const string SplitTunnelingRuleName = "DalriRen Split Tunneling";

        /// <summary>
        /// The kill switch outlives the configuration that set it: VpnManager builds a new one for
        /// each dial.
        /// </summary>
        private static bool IsTrafficBlocked { get; set; }

        private readonly List<string> splitTunnelingApps = new List<string>();

        #region Properties

        public VpnProperties Properties { get; set; }
        public Credentials Credentials { get; set; }
        public string AdapterName { get; set; }
        protected IEventListener Listener { get; private set; }
        protected bool AllowSelectedAppsOnly => Properties?.IsSplitTunnelingEnabled == true;
        protected bool IsIKSEnabled => Properties?.IsIKSEnabled == true;
        protected bool IsConnectionDropped { get; set; }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Throws when the filled-in configuration cannot dial.
        /// </summary>
        public void Validate()
        {
            if (Properties == null)
                throw new ArgumentException("VpnProperties cannot be null");
            Require(Properties.HostAddress, nameof(Properties.HostAddress));
            switch (Properties.Protocol.ToProtocolType())
            {
                case ProtocolType.OpenVPN:
                    Require(Properties.OpenVpnExePath, nameof(Properties.OpenVpnExePath));
                    RequireCredentials();
                    break;
                case ProtocolType.WireGuard:
                    Require(Properties.WireGuardExePath, nameof(Properties.WireGuardExePath));
                    Require(Properties.WireGuardConfigFilePath, nameof(Properties.WireGuardConfigFilePath));
                    Require(Properties.InterfaceKey, nameof(Properties.InterfaceKey));
                    Require(Properties.WireGuardKey, nameof(Properties.WireGuardKey));
                    break;
                case ProtocolType.RAS:
                    RequireCredentials();
                    break;
                default:
                    throw new ArgumentException("Unsupported protocol " + Properties.Protocol);
            }
        }

        /// <summary>
        /// Lifts a block that the kill switch left after a drop, so the dial can reach the server.
        /// </summary>
        public virtual void PerformPreliminaries()
        {
            IsConnectionDropped = false;
            if (IsTrafficBlocked)
                DisableIKS();
        }

        public void Subscribe(IEventListener listener)
        {
            Listener = listener;
        }

        public abstract void Dial();
        public abstract void RequestDisconnect();
        public abstract void RequestCancel();
        public abstract void RegisterNetworkChange();
        public abstract void UnRegisterNetworkChange();

        protected virtual void PerformConnectedActions()
        {
            IsConnectionDropped = false;
        }

        /// <summary>
        /// Removes the split-tunnelling rules; after a drop with the kill switch on, blocks all
        /// outgoing traffic until DisableIKS or the next dial.
        /// </summary>
        protected virtual void PerformDisconnectedActions()
        {
            RemoveSplitTunnelingApplications(splitTunnelingApps.ToArray());
            if (IsConnectionDropped && IsIKSEnabled)
            {
                HelperMethods.StartProcess("netsh", "advfirewall set allprofiles firewallpolicy blockinbound,blockoutbound");
                IsTrafficBlocked = true;
            }
        }

        /// <summary>
        /// Records the tunnel adapter's IPv4 address in the properties that go back with the events.
        /// </summary>
        protected void UpdateConnectedIP(NetworkInterface networkInterface)
        {
            Properties.ConnectedIP = networkInterface?.GetIPProperties().UnicastAddresses
                .FirstOrDefault(x => x.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)?.Address.ToString();
        }

        /// <summary>
        /// Hangs up every connection of this kind; only RAS has more than its own.
        /// </summary>
        public virtual void ForceDisconnectAll()
        {
        }

        #endregion

        #region Split tunnelling and kill switch

        /// <summary>
        /// Keeps each application off the physical adapters (wired and wireless), so it reaches the
        /// network only through the tunnel.
        /// </summary>
        public void AddSplitTunnelingApplications(params string[] applicationNames)
        {
            foreach (var application in applicationNames ?? new string[0])
            {
                if (string.IsNullOrWhiteSpace(application) || splitTunnelingApps.Contains(application))
                    continue;
                foreach (var interfaceType in new[] { "lan", "wireless" })
                {
                    HelperMethods.StartProcess("netsh", $"advfirewall firewall add rule name=\"{SplitTunnelingRuleName}\" dir=out action=block program=\"{application}\" interfacetype={interfaceType}");
                }
                splitTunnelingApps.Add(application);
            }
        }

        public void RemoveSplitTunnelingApplications(params string[] applicationNames)
        {
            foreach (var application in applicationNames ?? new string[0])
            {
                if (splitTunnelingApps.Remove(application))
                    HelperMethods.StartProcess("netsh", $"advfirewall firewall delete rule name=\"{SplitTunnelingRuleName}\" program=\"{application}\"");
            }
        }

        public void DisableIKS()
        {
            HelperMethods.StartProcess("netsh", "advfirewall set allprofiles firewallpolicy blockinbound,allowoutbound");
            IsTrafficBlocked = false;
        }

        #endregion

        private static void Require(string value, string name)
        {
            if (string.IsNullOrWhiteSpace(value))
                throw new ArgumentException(name + " is required");
        }

        private void RequireCredentials()
        {
            if (string.IsNullOrEmpty(Credentials?.Username) || string.IsNullOrEmpty(Credentials?.Password))
                throw new ArgumentException("Credentials are required");
        }
    }
}
