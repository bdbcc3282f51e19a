using VPN.Common.Models;

namespace VPN.Common.Interfaces
{
    public interface IVpnManager
    {
        void ConnectVpn(VpnProperties vpnProperties, Credentials credentials);
        void DisconnectVpn();
        void CancelVpnConnection();
        void AddSplitTunnelingApplications(string[] applicationNames);
        void RemoveSplitTunnelingApplications(string[] applicationNames);
        void DisableIKS();
    }
}
