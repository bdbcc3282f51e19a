namespace DalriRen.Common.Models
{
    public class UpgradeData
    {
        public UpgradeProtocolData UpgradeProtocolData { get; set; }
        public UpgradeFeatureData UpgradeServerData { get; set; }
    }
}
