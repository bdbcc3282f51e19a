using DalriRen.Common.Models;

namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface IRecommendedListViewModel : IViewModel
    {
        void AddToFavorites(Server server);
        void RemoveFromFavorites(Server server);
        void Initialize();
    }
}
