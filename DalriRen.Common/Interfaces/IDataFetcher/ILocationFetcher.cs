using DalriRen.Common.Models;
using System.Threading.Tasks;

namespace DalriRen.Common.Interfaces.IDataFetcher
{
    public interface ILocationFetcher
    {
        Task<Location> FetchLocation();
    }
}
