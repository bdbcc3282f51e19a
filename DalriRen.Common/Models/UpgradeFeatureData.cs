namespace DalriRen.Common.Models
{
    public class UpgradeFeatureData
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
        public AvailableFeatures Features { get; set; }
    }
}
