using DalriRen.Common.Models;

namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface IFavoriteServersViewModel : IServersListViewModel
    {
        void AddToFavorites(Server server);
        void RemoveFromFavorites(Server server);
    }
}
