using Newtonsoft.Json;

namespace DalriRen.Common.Models
{
    public class Location
    {
        public string Country { get; set; }
        public string City { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        [JsonProperty("query")]
        public string IP { get; set; }
    }
}
