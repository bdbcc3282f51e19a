using System.Collections.Generic;

namespace DalriRen.Common.Models
{
    public class AvailableFeatures
    {
        public string Title { get; set; }
        public List<string> List { get; set; }
    }
}
