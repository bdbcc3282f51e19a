using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using System.Windows.Input;

namespace DalriRen.ViewModel
{
    /// <summary>
    /// The servers screen: countries, favourites and search, with the countries sorted by the key
    /// of the filter button chosen ("Alphabetically" or "Popularity").
    /// </summary>
    public class ServersViewModel : BaseViewModel, IServersViewModel
    {
        public ServersViewModel(IServersView view, ICountriesViewModel countries, IFavoriteServersViewModel favorites, ISearchableServersListViewModel search) : base(view)
        {
            Countries = countries;
            Favorites = favorites;
            Search = search;
            Search.RefreshList(null);
        }

        public ICountriesViewModel Countries { get; }
        public IFavoriteServersViewModel Favorites { get; }
        public ISearchableServersListViewModel Search { get; }

        public ICommand FilterSearchBox => new RelayCommand<string>(key => Countries.RefreshList(key));

        public ICommand Back => new RelayCommand(() => ChangeMainChild<IHomeViewModel>());
    }
}
