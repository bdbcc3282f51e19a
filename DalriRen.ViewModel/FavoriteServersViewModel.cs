using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using DalriRen.Common.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DalriRen.ViewModel
{
    /// <summary>
    /// The stored favourites, kept in step with the recommended list's.
    /// </summary>
    public class FavoriteServersViewModel : ServersListViewModel, IFavoriteServersViewModel
    {
        private ILocalMiscData LocalMiscData { get; set; }

        public FavoriteServersViewModel(IServersListView view, ILocalMiscData localMiscData) : base(view)
        {
            LocalMiscData = localMiscData;
            RefreshList(null);
        }

        public override void RefreshList(string sortType)
        {
            ServerList = new ObservableCollection<Server>(LocalMiscData.GetFavorites() ?? new List<Server>());
        }

        public void AddToFavorites(Server server)
        {
            if (!ServerList.Any(x => IsSame(x, server)))
                ServerList.Add(server);
        }

        public void RemoveFromFavorites(Server server)
        {
            var entry = ServerList.FirstOrDefault(x => IsSame(x, server));
            if (entry != null)
                ServerList.Remove(entry);
        }

        public override void Reset()
        {
            base.Reset();
            RefreshList(null);
        }

        private static bool IsSame(Server x, Server y)
        {
            return x.ServerName == y.ServerName && x.Name == y.Name;
        }
    }
}
