using VPN.Common.Enums;

namespace VPN.Common.Helpers
{
    public static class ProtocolExtensions
    {
        /// <summary>
        /// TCP and UDP are OpenVPN, WG is WireGuard, IKEV2, L2TP and PPTP are RAS; any other code
        /// (AUTO included, which must be resolved first) has no configuration.
        /// </summary>
        public static ProtocolType ToProtocolType(this string protocol)
        {
            switch (protocol?.ToUpperInvariant())
            {
                case "TCP":
                case "UDP":
                    return ProtocolType.OpenVPN;
                case "WG":
                    return ProtocolType.WireGuard;
                case "IKEV2":
                case "L2TP":
                case "PPTP":
                    return ProtocolType.RAS;
                default:
                    return ProtocolType.None;
            }
        }
    }
}
