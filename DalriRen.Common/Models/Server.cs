using Newtonsoft.Json;
using System.Xml.Serialization;

namespace DalriRen.Common.Models
{
    public class Server
    {
        public int Id { get; set; }
        public string Name { get; set; }
        [JsonProperty("server_name")]
        public string ServerName { get; set; }
        public string Country { get; set; }
        public string City { get; set; }
        [JsonProperty("country_sort")]
        public int CountrySort { get; set; }
        /// <summary>
        /// The protocol code: UDP, TCP, WG or IKEV2.
        /// </summary>
        public string Protocol { get; set; }
        public string Ip { get; set; }
        public string Dns { get; set; }
        public int Port { get; set; }
        [JsonProperty("wg_key")]
        public string WgKey { get; set; }
        public double Lt { get; set; }
        public double Lg { get; set; }
        public string ms { get; set; }
        [JsonProperty("is_favourited")]
        public bool IsFavourited { get; set; }
        public bool Enable { get; set; }
        [JsonIgnore, XmlIgnore]
        public bool IsEnabled => Enable;
    }
}
