using DalriRen.Common.Models;
using System.Collections.Generic;

namespace DalriRen.Common.Interfaces.ILocalData
{
    public interface ILocalServers
    {
        List<ServerGroup> GetServerCollection();
        void SetServerCollection(List<ServerGroup> serversCollection);
    }
}
