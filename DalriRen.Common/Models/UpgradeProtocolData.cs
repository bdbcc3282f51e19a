namespace DalriRen.Common.Models
{
    public class UpgradeProtocolData
    {
        public UpgradeFeatureData Wireguard { get; set; }
    }
}
