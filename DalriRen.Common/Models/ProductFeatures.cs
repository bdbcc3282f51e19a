namespace DalriRen.Common.Models
{
    public class ProductFeatures
    {
        public string title { get; set; }
    }
}
