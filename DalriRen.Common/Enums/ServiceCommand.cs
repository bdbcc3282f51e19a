namespace DalriRen.Common.Enums
{
    /// <summary>
    /// Custom commands for the VPN service; Windows accepts only codes 128-255.
    /// </summary>
    public enum ServiceCommand
    {
        DisconnectVpn = 128,
        CancelVpnConnection = 129,
        DisableIKS = 130
    }
}
