/*
 * Builds the country list for the servers screen. It picks one server collection and keeps only
 * servers whose protocol matches the one selected on the UI. It then sorts them and collapses each
 * country to a single representative server. GetAllCities reverses that step by expanding every
 * country entry back into its child servers through the base class.
 */
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IViews;
using DalriRen.Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace DalriRen.ViewModel
{
    public class CountriesViewModel : ServersListViewModel, ICountriesViewModel
    {
        public CountriesViewModel(ICountriesView view) : base(view)
        {
        }

        public override void RefreshList(string sortType)
        {
            if (sortType == "Alphabetically")
            {
                // The first collection named either ServerGroup or "Servers" wins, in collection
                // order, so a "Servers" collection listed earlier is taken even when ServerGroup
                // names another. If none match, AllServers and ServerList both become null.
                AllServers = IoC.Get<ILocalServers>()?.GetServerCollection()?.FirstOrDefault(x => x.Name == ServerGroup || x.Name=="Servers")?.Servers;
                // GroupBy keeps the order in which keys first appear, so the alphabetical sort
                // carries over to the groups.
                ServerList = AllServers?.Where(x => x.Protocol == GetSelectedProtocolOnUI()).OrderBy(x => x.Country).GroupBy(x => x.Country).Select(x => PrepareCountryItem(x)).ToList();
            }

            else if (sortType == "Popularity")
            {
                AllServers = IoC.Get<ILocalServers>()?.GetServerCollection()?.FirstOrDefault(x => x.Name == ServerGroup || x.Name == "Servers")?.Servers;
                // Groups come out ordered by each country's lowest CountrySort. Inside a group,
                // servers stay in CountrySort order, so the representative is the enabled server
                // with the lowest CountrySort.
                ServerList = AllServers?.Where(x => x.Protocol == GetSelectedProtocolOnUI()).OrderBy(x => x.CountrySort).GroupBy(x => x.Country).Select(x => PrepareCountryItem(x)).ToList();
            }

            else
            {
                // Any sort type other than the two named above gets the alphabetical ordering.
                AllServers = IoC.Get<ILocalServers>()?.GetServerCollection()?.FirstOrDefault(x => x.Name == ServerGroup || x.Name == "Servers")?.Servers;
                ServerList = AllServers?.Where(x => x.Protocol == GetSelectedProtocolOnUI()).OrderBy(x => x.Country).GroupBy(x => x.Country).Select(x => PrepareCountryItem(x)).ToList();
            }
        }

        public ICollection<Server> GetAllCities()
        {
            var cities = new List<Server>();
            // A null ServerList yields an empty list rather than null.
            ServerList?.ToList()?.ForEach(x =>
            {
                cities.AddRange(GetServerChildren(x));
            });

            return cities;
        }

        #region Helpers
        Server PrepareCountryItem(IGrouping<string, Server> countryServers)
        {
            // Groups are never empty, so this falls back to the first server and returns null only
            // if that server is null; an enabled server is preferred whenever the country has one.
            return countryServers.FirstOrDefault(x => x.IsEnabled) ?? countryServers.FirstOrDefault();
        } 
        #endregion
    }
}
