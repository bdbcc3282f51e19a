namespace DalriRen.Common.Models
{
    /// <summary>
    /// The user's WireGuard interface: its address and private key.
    /// </summary>
    public class WireguardData
    {
        public string Ip { get; set; }
        public string Key { get; set; }
    }
}
