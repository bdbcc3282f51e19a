using System.Collections.Generic;

namespace DalriRen.Common.Models
{
    public class ServerGroup
    {
        public string Name { get; set; }
        public List<Server> Servers { get; set; }
    }
}
