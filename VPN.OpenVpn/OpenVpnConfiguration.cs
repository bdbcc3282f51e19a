/*
 * Runs the tunnel program as a child process and follows it through its local management port
 * until it reports connected or failed. Dial builds the command line from a map of options, starts
 * the process and connects a Telnet client. ListenTelnetClient then reads one status chunk at a
 * time, answers the password prompt once and sets IsConnected or IsErrorOccured, and a
 * continuation turns those flags into a Listener callback. RequestDisconnect and RequestCancel set
 * IsStopRequested before tearing down, so the pending continuation knows the outcome was already
 * reported. Disconnect stops the process and runs disconnected actions a second later, while an
 * address-change watcher reports a drop when the adapter is gone.
 */
namespace VPN.OpenVpn
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Text;
    using System.Threading.Tasks;
    using VPN.Common;
    using VPN.Common.EventArgs;
    using VPN.Common.Exceptions;
    using VPN.Common.Helpers;
    using ErrorEventArgs = VPN.Common.EventArgs.ErrorEventArgs;

    /// <summary>
    /// Starts the tunnel program with options built from Properties, drives sign-in over its local
    /// control port and turns the replies into dial, connect and disconnect callbacks on Listener.
    /// </summary>
    internal class OpenVpnConfiguration : VpnConfiguration
    {
        #region Fields

        // Tap Driver adapter description
        private const string AdapterDescription = "TAP-Windows Adapter V9";

        // OpenVpn Process Name
        private const string OpenVpnProcessName = "openvpn";

        // Telnet helper class object
        private Telnet TelnetClient;

        #region OpenVpn Client Params
        private const string PARAM_pass = "--management-query-passwords";
        private const string PARAM_auth_retry = "--auth-retry";
        private const string PARAM_management = "--management";
        private const string PARAM_client = "--client";
        private const string PARAM_dev = "--dev";
        private const string PARAM_remote = "--remote";
        private const string PARAM_proto = "--proto";
        private const string PARAM_port = "--port";
        private const string PARAM_lport = "--lport";
        private const string PARAM_comp_lzo = "--comp-lzo";
        private const string PARAM_auth = "--auth";
        private const string PARAM_auth_user_pass = "--auth-user-pass";
        private const string PARAM_tls_client = "--tls-client";
        private const string PARAM_key_direction = "--key-direction";
        private const string PARAM_tls_cipher = "--tls-cipher";
        private const string PARAM_ca = "--ca";
        private const string PARAM_tls_auth = "--tls-auth";
        private const string PARAM_cipher = "--cipher";
        private const string PARAM_data_ciphers = "--data-ciphers";
        private const string PARAM_keepalive = "--keepalive";
        private const string PARAM_block_outside_dns = "--block-outside-dns";
        private const string PARAM_persist_tun = "--persist-tun";
        private const string PARAM_resolv_retry = "--resolv-retry";
        private const string PARAM_persist_key = "--persist-key";
        private const string PARAM_log = "--log";
        private const string PARAM_status = "--status";
        private const string PARAM_dev_node = "--dev-node";
        private const string PARAM_dhcp_option_DNS = "--dhcp-option DNS";
        private const string PARAM_pull_filter_DNS = "--pull-filter ignore \"dhcp-option DNS\"";
        private const string PARAM_pull_filter = "--pull-filter";
        private const string PARAM_redirect_gateway = "--redirect-gateway";
        private const string PARAM_route = "--route";
        #endregion
        #region OpenVpn Client Params Values
        private const string TLS_CIPHER = "TLS-DHE-RSA-WITH-AES-256-GCM-SHA384:TLS-DHE-RSA-WITH-AES-256-CBC-SHA256:TLS-DHE-RSA-WITH-CAMELLIA-256-CBC-SHA:TLS-DHE-RSA-WITH-AES-256-CBC-SHA:TLS-RSA-WITH-CAMELLIA-256-CBC-SHA:TLS-RSA-WITH-AES-256-CBC-SHA";
        private const string AUTH_SHA256 = "SHA256";
        private const string TUN = "tun";
        private const string CIPHER = "AES-256-CBC";
        private const string INFINITE = "infinite";
        private const string NO_INTERACT = "nointeract";
        private const string LOCALHOST = "127.0.0.1";
        private const string ADAPTER_NAME = "DalriRenTap";
        private const string IGNORE = "ignore";
        private const string REDIRECT_GATEWAY = "redirect-gateway";
        private const string ROUTE_ZERO = "0.0.0.0 0.0.0.0";
        private const string VPN_GATEWAY = "vpn_gateway";
        private const int GATEWAY_PORT = 9999;
        private const string NET_GATEWAY = "net_gateway";
        private const string ROUTE_MASK = "255.255.255.255";
        private const int KEY_DIRECTION = 1;
        private const int STATUS_INTERVAL = 1;
        private const int KEEPALIVE_INTERVAL = 10;
        private const int KEEPALIVE_TIMEOUT = 240;
        #endregion

        #region Private Properties
        private bool IsAuthProvided { get; set; }
        private bool IsConnected { get; set; }
        private bool IsErrorOccured { get; set; }
        private bool IsStopRequested { get; set; }
        private string ErrorMessage { get; set; }
        #endregion
        #endregion

        #region VpnConfiguration Abstract Methods - Implementation

        public override void PerformPreliminaries()
        {
            base.PerformPreliminaries();
        }

        #region Dial & OpenVPN Methods

        /// <summary>
        /// Joins each key and, when its value is not null, the value's ToString, all with single
        /// spaces, so a null value gives a bare flag. For example {--client: null, --dev: tun,
        /// --port: 443} gives "--client --dev tun --port 443". Keys may hold several tokens, such
        /// as --dhcp-option DNS, and pass through as written. The final Trim drops the space left
        /// after the last entry, and an empty map gives an empty string.
        /// </summary>
        private string GetParameters(Dictionary<string, object> paramsMap)
        {
            StringBuilder strBldr = new StringBuilder();
            foreach (KeyValuePair<string, object> item in paramsMap)
            {
                strBldr.Append(item.Key);
                if (item.Value != null)
                {
                    strBldr.Append(" ");
                    strBldr.Append(item.Value.ToString());
                }
                strBldr.Append(" ");
            }
            return strBldr.ToString().Trim();
        }

        private Dictionary<string, object> PrepareParamsMap(int telnetPort)
        {
            var paramsMap = new Dictionary<string, object>
                {
                    { PARAM_client, null},
                    { PARAM_dev, TUN},
                    { PARAM_dev_node, ADAPTER_NAME},
                    { PARAM_remote, Properties.HostAddress},
                    { PARAM_proto, Properties.Protocol.ToString().ToLower()},
                    { PARAM_port, Properties.RPort},
                    { PARAM_lport, Properties.LPort},
                    { PARAM_comp_lzo, null},
                    { PARAM_auth, AUTH_SHA256},
                    { PARAM_auth_user_pass, null},
                    { PARAM_tls_client, null},
                    { PARAM_key_direction, KEY_DIRECTION},
                    { PARAM_tls_cipher, TLS_CIPHER},
                    { PARAM_ca, "\"" + Properties.CaFilePath + "\"" },
                    { PARAM_tls_auth, "\"" + Properties.TlsFilePath + "\"" },
                    { PARAM_cipher, CIPHER},
                    { PARAM_data_ciphers, CIPHER},
                    { PARAM_keepalive, KEEPALIVE_INTERVAL + " " + KEEPALIVE_TIMEOUT},
                    { PARAM_block_outside_dns, null},
                    { PARAM_persist_tun, null},
                    { PARAM_resolv_retry, INFINITE},
                    { PARAM_persist_key, null},
                    { PARAM_log, "\"" + Properties.LogFilePath + "\"" },
                    { PARAM_status, "\"" + Properties.StatusFilePath + "\"" + " " + STATUS_INTERVAL},
                    { PARAM_pass, null},
                    { PARAM_auth_retry, NO_INTERACT},
                    { PARAM_management, LOCALHOST + " " + telnetPort},
                    { PARAM_dhcp_option_DNS, Properties.AdBlockDNS},
                    { PARAM_pull_filter_DNS, null},
                };
            if (AllowSelectedAppsOnly)
            {
                paramsMap.Add(PARAM_pull_filter, IGNORE + " " + REDIRECT_GATEWAY);
                paramsMap.Add(PARAM_route + " " + ROUTE_ZERO, VPN_GATEWAY + " " + GATEWAY_PORT);
                paramsMap.Add(PARAM_route + " " + VPN_GATEWAY, ROUTE_MASK + " " + NET_GATEWAY);
            }
            else
            {
                paramsMap.Add(PARAM_route, ROUTE_ZERO);
            }
            return paramsMap;
        }

        public override void Dial()
        {
            // GetAvailablePort returns 0 when every port in both of its ranges is taken, and that
            // 0 is passed on unchanged to the options and to ConnectTelnet.
            int telnetPort = TelnetHelper.GetAvailablePort();
            string parameters = GetParameters(PrepareParamsMap(telnetPort));

            HelperMethods.StartProcess("\"" + Properties.OpenVpnExePath + "\"", parameters);

            // ConnectTelnet throws OpenVpnException after six failed attempts, so Dial then ends
            // with that exception and no Listener callback is made.
            TelnetClient = Telnet.ConnectTelnet(telnetPort);

            if (TelnetClient == null) return;

            // OnCompleted runs after listening ends. Exactly one of error, connected or neither is
            // reported, and the neither case also disconnects. A dial that was cancelled or
            // disconnected has already been reported, so it reports nothing more.
            ListenTelnetClient().GetAwaiter().OnCompleted(() =>
            {
                if (IsStopRequested)
                    return;
                if (IsErrorOccured)
                {
                    // Disconnect runs before the callback, so the process has already been
                    // signalled and killed when the listener hears of the failure.
                    Disconnect();
                    Listener.OnDialError(new ErrorEventArgs(Properties, ErrorMessage));
                }
                else if (IsConnected)
                {
                    PerformConnectedActions();
                    Listener.OnConnected(new ConnectedEventArgs(Properties));
                }
                else
                {
                    Disconnect();
                    Listener.OnDialError(new ErrorEventArgs(Properties, "Unknown eror occurred"));
                }
            });
        }

        /// <summary>
        /// Each call awaits one chunk, classifies it and calls itself again until a chunk sets
        /// IsConnected or IsErrorOccured, so the returned task completes only then. The password
        /// prompt is checked first and answered once. A later prompt, or any chunk with no known
        /// marker, just leads to the next read.
        /// </summary>
        private async Task ListenTelnetClient()
        {
            var status = await GetStatusAsync();

            if (status.Contains("PASSWORD:Need 'Auth' username/password") && !IsAuthProvided)
            {
                // Both commands go out in one write, split by "\n", and WriteLine ends the second;
                // Quote keeps spaces and quotes in the credentials inside their argument.
                TelnetClient.WriteLine("username \"Auth\" " + Quote(Credentials.Username) + "\n" +
                                            "password \"Auth\" " + Quote(Credentials.Password));
                IsAuthProvided = true;
            }
            else if (status.Contains("CONNECTED") || status.Contains("Initialization Sequence Completed"))
            {
                IsConnected = true;
            }
            else
            {
                // The flag is recomputed from each unmatched chunk, but the loop stops the first
                // time it is true, so ErrorMessage then holds the chunk that carried the marker.
                // "fatal" is matched in any letter case.
                IsErrorOccured = status.Contains("AUTH_FAILED") ||
                                status.Contains("Inactivity timeout") ||
                                status.Contains("TLS handshake failed") ||
                                status.Contains("Cannot resolve host address") ||
                                status.Contains("Connection reset") ||
                                status.Contains("connections have been connect-retry-max") ||
                                status.Contains("Connection timed out") ||
                                status.Contains("TUN/TAP I/O operation aborted") ||
                                status.ToLower().Contains("fatal");
                ErrorMessage = status;
            }

            if (IsErrorOccured || IsConnected)
                return;

            await ListenTelnetClient();
        }

        /// <summary>
        /// Polls every 500 ms until a chunk arrives. Once the tunnel process has ended no chunk can
        /// come, so that is given as a fatal status.
        /// </summary>
        private async Task<string> GetStatusAsync()
        {
            var status = await TelnetClient.GetStatusAsync();
            if (status == null)
            {
                // The "FATAL" text matches the lowercase "fatal" test in ListenTelnetClient, so it
                // ends the loop as an error with this text as ErrorMessage.
                if (!HelperMethods.IsProcessRunning(OpenVpnProcessName))
                    return "FATAL: the tunnel process has ended";
                await Task.Delay(500);
                return await GetStatusAsync();
            }
            return status;
        }

        /// <summary>
        /// Quotes a value for the control port, escaping backslashes and double quotes.
        /// </summary>
        private static string Quote(string value)
        {
            // For example C:\a"b becomes "C:\\a\"b" with the outer quotes. Backslashes are doubled
            // first, so the backslashes added before quotes are not doubled again. A null value
            // throws NullReferenceException.
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        protected override void PerformConnectedActions()
        {
            base.PerformConnectedActions();
            if (AllowSelectedAppsOnly)
            {
                AddSplitTunnelingApplications(Properties.SplitTunnelingApps);
            }
        }

        #endregion

        #region Disconnect & Cancel

        /// <summary>
        /// Returns with no callback when the process is not running. IsStopRequested is set before
        /// Disconnect so a Dial continuation that is still pending returns without a second report.
        /// The second argument is true here and false on the network-drop path.
        /// </summary>
        public override void RequestDisconnect()
        {
            if (!HelperMethods.IsProcessRunning(OpenVpnProcessName))
                return;
            IsStopRequested = true;
            Disconnect();
            Listener.OnDisconnected(new DisconnectedEventArgs(Properties, true, IsIKSEnabled));
        }

        /// <summary>
        /// Unregisters the address watcher first, so the adapter change this teardown causes is not
        /// reported as a dropped connection. The signal writes do nothing when TelnetClient is
        /// null, and the kill runs either way.
        /// </summary>
        private void Disconnect()
        {
            UnRegisterNetworkChange();
            TelnetClient?.WriteLine("signal SIGHUP");
            TelnetClient?.WriteLine("signal SIGTERM");

            HelperMethods.KillProcess(OpenVpnProcessName);
            // Returns without waiting. The disconnected actions run on a continuation about a
            // second later, after the caller has already sent its Listener callback.
            Task.Delay(1000).GetAwaiter().OnCompleted(() =>
            {
                PerformDisconnectedActions();
            });
        }

        /// <summary>
        /// Unlike RequestDisconnect it does not check the process first, so it always sets the stop
        /// flag and reports OnCancelled.
        /// </summary>
        public override void RequestCancel()
        {
            IsStopRequested = true;
            Disconnect();
            Listener.OnCancelled(new DisconnectedEventArgs(Properties, true, false));
        }

        #endregion

        #region Network Change Listener

        /// <summary>
        /// Registering twice subscribes the handler twice, and each unregister removes one copy.
        /// </summary>
        public override void RegisterNetworkChange()
        {
            NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
        }

        public override void UnRegisterNetworkChange()
        {
            NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
        }

        /// <summary>
        /// Does nothing while no network is available. If an adapter that is up has a description
        /// starting with AdapterDescription, the first one is passed to UpdateConnectedIP.
        /// Otherwise the drop is reported with the second argument false, and disconnected actions
        /// run at once without the process being stopped here.
        /// </summary>
        private void NetworkChange_NetworkAddressChanged(object sender, System.EventArgs e)
        {
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                var netInterfaces = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(x => x.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                                x.OperationalStatus == OperationalStatus.Up &&
                                x.Description.StartsWith(AdapterDescription));
                if (netInterfaces != null && netInterfaces.Any())
                {
                    IsConnected = true;
                    UpdateConnectedIP(netInterfaces.FirstOrDefault());
                }
                else
                {
                    IsConnectionDropped = true;
                    Listener.OnDisconnected(new DisconnectedEventArgs(Properties, false, IsIKSEnabled));
                    PerformDisconnectedActions();
                }
            }
        }

        #endregion

        #endregion
    }
}
