/*
 * Manages one active VPN session for an event listener, building a RAS, OpenVPN or WireGuard
 * configuration from the requested protocol. ConnectVpn drops the previous configuration's
 * network-change registration, notifies the listener, then builds, dials and registers the new
 * one. The other public methods forward to the active configuration and do nothing when none
 * exists. Their errors are swallowed or reported to the listener instead of thrown.
 */
using System;
using VPN.Common;
using VPN.Common.Enums;
using VPN.Common.EventArgs;
using VPN.Common.Helpers;
using VPN.Common.Interfaces;
using VPN.Common.Models;
using VPN.OpenVpn;
using VPN.RAS;
using VPN.WireGuard;

namespace VPN
{
    public sealed class VpnManager : IVpnManager
    {
        private IEventListener Listener { get; set; }
        private string AdapterName { get; set; }
        /// <summary>
        /// Set by each ConnectVpn call. It is null before the first connect, and also after an
        /// attempt fails inside GenerateVpnConfig, because the old value was cleared first.
        /// </summary>
        private VpnConfiguration ActiveVpnConfig { get; set; }

        public VpnManager(IEventListener listener, string adapterName = "")
        {
            // A listener is required because every error path below reports through it.
            Listener = listener ?? throw new Exception("Missing object of type IEventListener");
            AdapterName = adapterName;
        }

        public void ConnectVpn(VpnProperties vpnProperties, Credentials credentials)
        {
            try
            {
                // VpnProperties cannot be null
                if (vpnProperties == null)
                    throw new Exception("VpnProperties cannot be null");

                // The old configuration only stops watching network changes here; it is not asked
                // to disconnect before being replaced.
                if (ActiveVpnConfig != null)
                {
                    ActiveVpnConfig.UnRegisterNetworkChange();
                    ActiveVpnConfig = null;
                }

                // Trigger OnConnecting in listener
                Listener.OnConnecting(new ConnectingEventArgs(vpnProperties));

                // Generate the Vpn configurations
                ActiveVpnConfig = GenerateVpnConfig(vpnProperties, credentials);

                // Dial the Vpn Connection to client
                ActiveVpnConfig.Dial();

                // Register network change
                ActiveVpnConfig.RegisterNetworkChange();
            }
            catch
            {
                // Any failure, including null properties or failed validation, becomes a dial
                // error event. If Dial throws, the new configuration stays active without a
                // network-change registration.
                Listener.OnDialError(new ErrorEventArgs(vpnProperties, "Something went wrong. Please retry."));
            }
        }

        public void DisconnectVpn()
        {
            try
            {
                ActiveVpnConfig?.RequestDisconnect();
            }
            catch
            {
                // The listener only hears from this method when the request throws; a successful
                // request raises no event here.
                Listener.OnDisconnected(new DisconnectedEventArgs(ActiveVpnConfig?.Properties, false, false));
            }
        }

        public void CancelVpnConnection()
        {
            try
            {
                ActiveVpnConfig?.RequestCancel();
            }
            catch
            {
                Listener.OnCancelled(new DisconnectedEventArgs(ActiveVpnConfig?.Properties, false, false));
            }
        }

        // Generate VpnConfiguration
        private VpnConfiguration GenerateVpnConfig(VpnProperties vpnProperties, Credentials credentials)
        {
            var protocol = vpnProperties.Protocol.ToProtocolType();
            // A protocol outside the three cases leaves this null and raises the exception below.
            VpnConfiguration vpnConfiguration = null;

            // VPN Configuration
            switch (protocol)
            {
                case ProtocolType.RAS:
                    vpnConfiguration = new RasConfiguration();
                    break;
                case ProtocolType.OpenVPN:
                    vpnConfiguration = new OpenVpnConfiguration();
                    break;
                case ProtocolType.WireGuard:
                    vpnConfiguration = new WireGuardConfiguration();
                    break;
            }

            if (vpnConfiguration == null)
                throw new Exception("Invalid VPN Configuration");

            vpnConfiguration.Properties = vpnProperties;
            vpnConfiguration.Credentials = credentials;
            // Validate runs before PerformPreliminaries, and Subscribe comes last, so a
            // configuration that fails validation never receives the listener.
            vpnConfiguration.AdapterName = AdapterName;

            // Validations
            vpnConfiguration.Validate();

            // Perform critical jobs 
            vpnConfiguration.PerformPreliminaries();

            // Listen to the events
            vpnConfiguration.Subscribe(Listener);

            return vpnConfiguration;
        }

        // Remove Split Tunneling Applications
        public void RemoveSplitTunnelingApplications(params string[] applicationNames)
        {
            try
            {
                ActiveVpnConfig?.RemoveSplitTunnelingApplications(applicationNames);
            }
            catch { }
        }

        // Add Split Tunneling Applications
        public void AddSplitTunnelingApplications(params string[] applicationNames)
        {
            try
            {
                ActiveVpnConfig?.AddSplitTunnelingApplications(applicationNames);
            }
            catch { }
        }

        public void DisableIKS()
        {
            try
            {
                ActiveVpnConfig?.DisableIKS();
            }
            catch { }
        }

        // Destructor
        ~VpnManager()
        {
            try
            {
                // A RAS configuration is force-disconnected; any other configuration goes through
                // DisconnectVpn. Both paths run on the finalizer thread.
                if (ActiveVpnConfig is RasConfiguration)
                    ActiveVpnConfig?.ForceDisconnectAll();
                else
                    DisconnectVpn();

                DisableIKS();
            }
            catch { }
        }
    }
}
