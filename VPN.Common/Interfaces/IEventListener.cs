using VPN.Common.EventArgs;

namespace VPN.Common.Interfaces
{
    /// <summary>
    /// Receives every outcome of a VPN manager: connecting, connected, state changes, drops,
    /// cancellations and dial errors.
    /// </summary>
    public interface IEventListener
    {
        void OnConnecting(ConnectingEventArgs e);
        void OnConnected(ConnectedEventArgs e);
        void OnStateChanged(StateChangedEventArgs e);
        void OnDisconnected(DisconnectedEventArgs e);
        void OnCancelled(DisconnectedEventArgs e);
        void OnDialError(ErrorEventArgs e);
    }
}
