using System.Collections.Generic;

namespace DalriRen.Common.Models
{
    public class ProductPackages
    {
        public string uuid { get; set; }
        public string title { get; set; }
        public string price { get; set; }
        public List<ProductFeatures> features { get; set; }
        public bool IsSelected { get; set; }
    }
}
