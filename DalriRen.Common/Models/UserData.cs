using Newtonsoft.Json;
using System.Collections.Generic;

namespace DalriRen.Common.Models
{
    public class UserData
    {
        [JsonProperty("user_info")]
        public UserInfo UserInfo { get; set; }
        public string Token { get; set; }
        [JsonProperty("server_data")]
        public List<ServerGroup> ServerData { get; set; }
        public Product Product { get; set; }
        [JsonProperty("wireguard_data")]
        public WireguardData WireguardData { get; set; }
        [JsonProperty("enabled_protocols")]
        public List<string> EnabledProtocols { get; set; }
        [JsonProperty("available_protocols")]
        public List<string> AvailableProtocols { get; set; }
    }
}
