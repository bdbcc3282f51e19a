using DalriRen.Common.Models;
using System.Threading.Tasks;

namespace DalriRen.Common.Interfaces.IRemoteData
{
    public interface IRemoteLocation
    {
        Task<Location> FetchLocation();
    }
}
