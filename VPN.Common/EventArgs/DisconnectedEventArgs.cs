using VPN.Common.Models;

namespace VPN.Common.EventArgs
{
    public class DisconnectedEventArgs : System.EventArgs
    {
        /// <param name="isRequested">True when the user asked to disconnect or cancel; false for a drop or failure.</param>
        /// <param name="isIKSEnabled">Whether the kill switch now blocks traffic.</param>
        public DisconnectedEventArgs(VpnProperties properties, bool isRequested, bool isIKSEnabled)
        {
            Properties = properties;
            IsRequested = isRequested;
            IsIKSEnabled = isIKSEnabled;
        }

        public VpnProperties Properties { get; set; }
        public bool IsRequested { get; set; }
        public bool IsIKSEnabled { get; set; }
    }
}
