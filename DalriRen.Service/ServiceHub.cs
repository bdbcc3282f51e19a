using Microsoft.AspNet.SignalR;
using System;
using VPN.Common.Models;

namespace DalriRen.Service
{
    /// <summary>
    /// The hub that SignalRClient calls. Only a caller that sends the service's AuthToken header,
    /// read from Constants.ServiceTokenFilePath, gets through to the VPN manager.
    /// </summary>
    public class ServiceHub : Hub
    {
        public void ConnectVpn(VpnProperties vpnProperties, Credentials credentials)
        {
            Authorize();
            VpnService.VpnManager.ConnectVpn(vpnProperties, credentials);
        }

        public void AddSplitTunnelingApplications(string[] applicationNames)
        {
            Authorize();
            VpnService.VpnManager.AddSplitTunnelingApplications(applicationNames);
        }

        public void RemoveSplitTunnelingApplications(string[] applicationNames)
        {
            Authorize();
            VpnService.VpnManager.RemoveSplitTunnelingApplications(applicationNames);
        }

        private void Authorize()
        {
            if (!string.Equals(Context?.Headers?["AuthToken"], VpnService.AuthToken, StringComparison.Ordinal))
                throw new UnauthorizedAccessException("Invalid AuthToken");
        }
    }
}
