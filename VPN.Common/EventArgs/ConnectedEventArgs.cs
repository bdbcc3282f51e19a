using VPN.Common.Models;

namespace VPN.Common.EventArgs
{
    public class ConnectedEventArgs : System.EventArgs
    {
        public ConnectedEventArgs(VpnProperties properties)
        {
            Properties = properties;
        }

        public VpnProperties Properties { get; set; }
    }
}
