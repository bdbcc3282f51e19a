using DalriRen.Common.Models;
using System.Threading.Tasks;

namespace DalriRen.Common.Interfaces.IDataFetcher
{
    public interface IUpdateFetcher
    {
        Task<AppUpdate> FetchUpdates();
        Task<UpgradeData> FetchUpgradeData(string token);
    }
}
