using Newtonsoft.Json;
using System.Collections.Generic;

namespace DalriRen.Common.Models
{
    public class ResponseRoot<T>
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
        public Product Product { get; set; }
        [JsonProperty("wireguard_data")]
        public WireguardData WireguardData { get; set; }
        [JsonProperty("enabled_protocols")]
        public List<string> EnabledProtocols { get; set; }
        [JsonProperty("available_protocols")]
        public List<string> AvailableProtocols { get; set; }
    }
}
