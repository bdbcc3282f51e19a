using DalriRen.Common.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalriRen.Common.Interfaces.IRemoteData
{
    public interface IRemoteUpdates
    {
        Task<AppUpdate> FetchUpdates(string token);
        Task<ResponseRoot<UpgradeData>> FetchUpgradeData(string token);
        Task<List<string>> SendAlertToServer(string token, string dnsList, string typeDesc, string protocol, string serverJson);
        Task<List<string>> IsServerReachable(string dnsList, int timeoutSeconds = 10);
    }
}
