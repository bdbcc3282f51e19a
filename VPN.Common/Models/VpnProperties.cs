namespace VPN.Common.Models
{
    /// <summary>
    /// Everything a configuration needs to dial one server. It travels to the service and back with
    /// every event as JSON, so all members are public get/set.
    /// </summary>
    public class VpnProperties
    {
        public string HostAddress { get; set; }
        /// <summary>
        /// The protocol code: UDP or TCP (OpenVPN), WG (WireGuard), IKEV2, L2TP or PPTP (RAS).
        /// </summary>
        public string Protocol { get; set; }
        public int RPort { get; set; }
        public int LPort { get; set; }
        public string CaFilePath { get; set; }
        public string TlsFilePath { get; set; }
        public string LogFilePath { get; set; }
        public string StatusFilePath { get; set; }
        public string AdBlockDNS { get; set; }
        public string OpenVpnExePath { get; set; }
        public string WireGuardExePath { get; set; }
        public string WireGuardConfigFilePath { get; set; }
        public string InterfaceKey { get; set; }
        public string InterfaceIP { get; set; }
        public string WireGuardKey { get; set; }
        /// <summary>
        /// Full paths of the programs that use the tunnel when split tunnelling is on.
        /// </summary>
        public string[] SplitTunnelingApps { get; set; }
        public bool IsSplitTunnelingEnabled { get; set; }
        /// <summary>
        /// Internet kill switch: block traffic when the connection drops.
        /// </summary>
        public bool IsIKSEnabled { get; set; }
        /// <summary>
        /// The tunnel's own address, filled in once connected.
        /// </summary>
        public string ConnectedIP { get; set; }
    }
}
