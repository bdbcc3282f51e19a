/*
 * Connects the app to a local background service through a SignalR hub on localhost, using a port
 * and an auth token read from files. It forwards the hub's VPN events to the IEventListener given
 * to Initialize. Connect and split-tunnel requests go through the hub, while disconnect, cancel
 * and the kill-switch release are sent to the service through ProcessHelper. IsInitialized mirrors
 * whether the hub connection is Connected. A closed connection schedules a reconnect, and a hub
 * call that fails while disconnected waits for IsInitialized before repeating itself.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using DalriRen.Common.Enums;
using DalriRen.Common.Helpers;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Transports;
using VPN.Common.EventArgs;
using VPN.Common.Interfaces;
using VPN.Common.Models;

namespace DalriRen.ViewModel.SignalR
{
    public class SignalRClient : IVpnManager
    {
        private HubConnection Connection { get; set; }

        private IEventListener Listener { get; set; }

        private IHubProxy HubProxy { get; set; }

        internal bool IsInitialized { get; set; }

        private Process ServiceProcess { get; set; }

        public async Task Initialize(IEventListener listener)
        {
            // IsInitialized is set only by the StateChanged handler, so a repeat call while
            // disconnected stores the new listener and builds a fresh connection.
            if (IsInitialized)
                return;
            Listener = listener;
            await ConnectSignalR();
        }

        private async Task ConnectSignalR()
        {
            // Unlike the port overload, nothing here catches errors. A missing file, or port text
            // that int.Parse rejects, throws to the caller, and Connection_Closed relies on that
            // to retry. An empty file returns without connecting.
            string port = File.ReadAllText(Constants.ServicePortFilePath);
            if (!string.IsNullOrEmpty(port))
            {
                await ConnectSignalR(int.Parse(port));
            }
        }

        internal async Task ConnectSignalR(int port)
        {
            try
            {

                string url = $"http://localhost:{port}";
                if (Connection != null)
                {
                    // The closed connection is let go of, and its Closed starts no other reconnect.
                    Connection.Closed -= Connection_Closed;
                    Connection.Dispose();
                }
                Connection = new HubConnection(url);
                // The token file is read again on each connect, so a token rewritten by the
                // service is picked up on the next reconnect.
                Connection.Headers.Add("AuthToken", File.ReadAllText(Constants.ServiceTokenFilePath));
                Connection.Closed += Connection_Closed;
                HubProxy = Connection.CreateHubProxy("ServiceHub");
                Connection.StateChanged += Connection_StateChanged;
                // Handlers are registered on the proxy before Start, as the SignalR client
                // expects, so events sent right after connecting reach the listener.
                RegisterListenerMethods();
                // When the OS name contains "windows 7", the client negotiates its transport; on
                // every other OS the transport is fixed to WebSockets.
                if (ProcessHelper.GetOSName().ToLower().Contains("windows 7"))
                {
                    await Connection.Start();
                }
                else
                {
                    await Connection.Start(transport: new WebSocketTransport());
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown. A failed Start reaches the reconnect path
                // through the Closed event instead.
                Logger.Log(ex);
            }
        }

        private void Connection_StateChanged(StateChange stateChange)
        {
            // Any state other than Connected, including Reconnecting, makes IsInitialized false,
            // and that holds back InvokeCommand retries.
            IsInitialized = stateChange.NewState == ConnectionState.Connected;
        }

        private void RegisterListenerMethods()
        {
            try
            {
                // Each handler reads Listener when its event arrives, so it follows the listener
                // stored by the latest Initialize.
                HubProxy.On<ConnectedEventArgs>("OnConnected", (args) =>
                {
                    Listener.OnConnected(args);
                });

                HubProxy.On<ConnectingEventArgs>("OnConnecting", (args) =>
                {
                    Listener.OnConnecting(args);
                });

                HubProxy.On<StateChangedEventArgs>("OnStateChanged", (args) =>
                {
                    Listener.OnStateChanged(args);
                });

                HubProxy.On<DisconnectedEventArgs>("OnDisconnected", (args) =>
                {
                    Listener.OnDisconnected(args);
                });

                // OnCancelled carries DisconnectedEventArgs, the same payload type as
                // OnDisconnected.
                HubProxy.On<DisconnectedEventArgs>("OnCancelled", (args) =>
                {
                    Listener.OnCancelled(args);
                });

                HubProxy.On<VPN.Common.EventArgs.ErrorEventArgs>("OnDialError", (args) =>
                {
                    Listener.OnDialError(args);
                });
            }
            catch { }
        }

        /// <summary>
        /// A failed start closes the connection too, so each reconnect waits a moment; while the
        /// service is stopped its port file is missing, and that is reported and tried again.
        /// </summary>
        private async void Connection_Closed()
        {
            await Task.Delay(3000);
            try
            {
                await ConnectSignalR();
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                // The retry is not awaited, so each failure starts a new delay-and-connect cycle.
                // With the port file absent for 10 seconds, attempts at about 3, 6 and 9 seconds
                // fail and the one at about 12 connects.
                Connection_Closed();
            }
        }

        public void ConnectVpn(VpnProperties vpnProperties, Credentials credentials)
        {
            InvokeCommand(SignalRCommand.ConnectVpn, vpnProperties, credentials);
        }

        public void DisconnectVpn()
        {
            // Sent to the service by name, not through the hub, so this does not depend on the hub
            // connection.
            ProcessHelper.SendCommandToService(Constants.ServiceName, ServiceCommand.DisconnectVpn);
        }

        public void CancelVpnConnection()
        {
            ProcessHelper.SendCommandToService(Constants.ServiceName, ServiceCommand.CancelVpnConnection);
        }

        public void AddSplitTunnelingApplications(string[] applicationNames)
        {
            // The cast to object keeps the array as one hub argument; without it, params would
            // spread the names into separate arguments.
            InvokeCommand(SignalRCommand.AddSplitTunnelingApplications, (object)applicationNames);
        }

        public void RemoveSplitTunnelingApplications(string[] applicationNames)
        {
            InvokeCommand(SignalRCommand.RemoveSplitTunnelingApplications, (object)applicationNames);
        }

        public void DisableIKS()
        {
            ProcessHelper.SendCommandToService(Constants.ServiceName, ServiceCommand.DisableIKS);
        }

        /// <summary>
        /// This method is async void, so callers return at once and never see its failures, which
        /// are handled inside.
        /// </summary>
        private async void InvokeCommand(SignalRCommand command, params object[] parameters)
        {
            try
            {
                await HubProxy.Invoke(command.ToString(), parameters);
            }
            catch (Exception ex)
            {
                // Refused by the hub while connected: calling again would only repeat it.
                if (IsInitialized)
                {
                    Logger.Log(ex);
                    return;
                }
                // Waits for the connection to come back; after 3 seconds the kill switch is lifted
                // once.
                var then = DateTime.Now;
                var isIKSDisabled = false;
                // Polls once a second, and the kill-switch check fires on the first poll after
                // more than 3 seconds have passed.
                while(!IsInitialized)
                {
                    await Task.Delay(1000);
                    if(!isIKSDisabled && (DateTime.Now -then).TotalSeconds > 3)
                    {
                        ProcessHelper.SendCommandToService(Constants.ServiceName, ServiceCommand.DisableIKS);
                        isIKSDisabled = true;
                    }
                }
                // The repeat is not awaited. If it fails again while connected, the branch above
                // logs it and stops.
                InvokeCommand(command, parameters);
            }
        }
    }
}
