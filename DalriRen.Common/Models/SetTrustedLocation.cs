namespace DalriRen.Common.Models
{
    /// <summary>
    /// A Wi-Fi network and whether the user trusts it.
    /// </summary>
    public class SetTrustedLocation
    {
        public string ssid { get; set; }
        public bool isTrusted { get; set; }
    }
}
