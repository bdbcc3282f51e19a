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
            if (IsInitialized)
                return;
            Listener = listener;
            await ConnectSignalR();
        }

        private async Task ConnectSignalR()
        {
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

                string url = $"http://localhost:{port}" + "";
                Connection = new HubConnection(url);
                Connection.Headers.Add("AuthToken", typeof(Constants).GUID.ToString());
                Connection.Closed += Connection_Closed;
                HubProxy = Connection.CreateHubProxy("ServiceHub");
                Connection.StateChanged += Connection_StateChanged;
                RegisterListenerMethods();
                if (ProcessHelper.GetOSName().ToLower().Contains("windows 7"))
                {
                    await Connection.Start();
                }
                else
                {
                    await Connection.Start(transport: new WebSocketTransport());
                }
            }
            catch { }
        }

        private void Connection_StateChanged(StateChange stateChange)
        {
            IsInitialized = stateChange.NewState == ConnectionState.Connected;
        }

        private void RegisterListenerMethods()
        {
            try
            {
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

        private void Connection_Closed()
        {
            ConnectSignalR();
        }

        public void ConnectVpn(VpnProperties vpnProperties, Credentials credentials)
        {
            InvokeCommand(SignalRCommand.ConnectVpn, vpnProperties, credentials);
        }

        public void DisconnectVpn()
        {
            ProcessHelper.SendCommandToService(Constants.ServiceName, ServiceCommand.DisconnectVpn);
        }

        public void CancelVpnConnection()
        {
            ProcessHelper.SendCommandToService(Constants.ServiceName, ServiceCommand.CancelVpnConnection);
        }

        public void AddSplitTunnelingApplications(string[] applicationNames)
        {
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

        private async void InvokeCommand(SignalRCommand command, params object[] parameters)
        {
            try
            {
                await HubProxy.Invoke(command.ToString(), parameters);
            }
            catch
            {
                var then = DateTime.Now;
                while(!IsInitialized)
                {
                    await Task.Delay(1000);
                    if((DateTime.Now -then).TotalSeconds > 3)
                    {
                        ProcessHelper.SendCommandToService(Constants.ServiceName, ServiceCommand.DisableIKS);
                    }
                }
                InvokeCommand(command, parameters);
            }
        }
    }
}
