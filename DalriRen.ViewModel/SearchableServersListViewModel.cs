using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using DalriRen.Common.Models;
using System;

namespace DalriRen.ViewModel
{
    /// <summary>
    /// A server list that the screen's SearchBox narrows by country, city or name.
    /// </summary>
    public class SearchableServersListViewModel : ServersListViewModel, ISearchableServersListViewModel
    {
        private string searchText;

        public SearchableServersListViewModel(ISearchableServersListView view) : this((IServersListView)view)
        {
        }

        protected SearchableServersListViewModel(IServersListView view) : base(view)
        {
        }

        public string SearchText
        {
            get { return searchText; }
            set { searchText = value; OnPropertyChanged(); }
        }

        public Predicate<object> Filter => item => string.IsNullOrWhiteSpace(SearchText) ||
            (item is Server server && (Contains(server.Country) || Contains(server.City) || Contains(server.Name)));

        private bool Contains(string text)
        {
            return text?.IndexOf(SearchText.Trim(), StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
