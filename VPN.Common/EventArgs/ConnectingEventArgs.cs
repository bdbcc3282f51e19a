using VPN.Common.Models;

namespace VPN.Common.EventArgs
{
    public class ConnectingEventArgs : System.EventArgs
    {
        public ConnectingEventArgs(VpnProperties properties)
        {
            Properties = properties;
        }

        public VpnProperties Properties { get; set; }
    }
}
