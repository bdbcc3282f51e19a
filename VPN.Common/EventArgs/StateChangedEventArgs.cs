using VPN.Common.Models;

namespace VPN.Common.EventArgs
{
    public class StateChangedEventArgs : System.EventArgs
    {
        public VpnProperties Properties { get; set; }
        public string State { get; set; }
    }
}
