namespace VPN.Common.Enums
{
    /// <summary>
    /// The kind of configuration that dials a protocol code.
    /// </summary>
    public enum ProtocolType
    {
        None,
        RAS,
        OpenVPN,
        WireGuard
    }
}
