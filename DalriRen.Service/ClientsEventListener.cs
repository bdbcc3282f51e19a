using Microsoft.AspNet.SignalR;
using VPN.Common.EventArgs;
using VPN.Common.Interfaces;

namespace DalriRen.Service
{
    /// <summary>
    /// Forwards every VPN event to the app under the name SignalRClient listens for.
    /// </summary>
    internal class ClientsEventListener : IEventListener
    {
        private static dynamic Clients => GlobalHost.ConnectionManager.GetHubContext<ServiceHub>().Clients.All;

        public void OnConnecting(ConnectingEventArgs e) => Clients.OnConnecting(e);

        public void OnConnected(ConnectedEventArgs e) => Clients.OnConnected(e);

        public void OnStateChanged(StateChangedEventArgs e) => Clients.OnStateChanged(e);

        public void OnDisconnected(DisconnectedEventArgs e) => Clients.OnDisconnected(e);

        public void OnCancelled(DisconnectedEventArgs e) => Clients.OnCancelled(e);

        public void OnDialError(ErrorEventArgs e) => Clients.OnDialError(e);
    }
}
