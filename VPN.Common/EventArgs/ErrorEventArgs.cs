using VPN.Common.Models;

namespace VPN.Common.EventArgs
{
    public class ErrorEventArgs : System.EventArgs
    {
        public ErrorEventArgs(VpnProperties properties, string message)
        {
            Properties = properties;
            Message = message;
        }

        public VpnProperties Properties { get; set; }
        public string Message { get; set; }
    }
}
