/*
 * Builds the data for a recommended-servers screen: favorites and the last connected server from
 * local data, plus one smart server picked by Distance from a freshly fetched location. Initialize
 * sets the group and calls RefreshList, which fills the favorites and recent lists at once and
 * then starts SetLocation. SetLocation is async void, so it returns to its caller before the
 * location arrives. It stores the location through a UI-thread callback and, separately, chooses
 * the smart server and hands it to the smart-connect view model. Favorite changes go through
 * AddToFavorites and RemoveFromFavorites, which update the bound list, local settings, the
 * favorites view model and the servers fetcher, in that order.
 */
using DalriRen.Common.Enums;
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.IDataFetcher;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using DalriRen.Common.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace DalriRen.ViewModel
{
    public class RecommendedListViewModel : BaseViewModel, IRecommendedListViewModel
    {
        /// <summary>
        /// Replaced with an empty list on every RefreshList; GetServer and GetServerChildren search
        /// it, and GetServerChildren reads it without a null check, so RefreshList must have run
        /// first.
        /// </summary>
        protected List<Server> AllServers { get; set; }
        protected List<Server> StreamingServers { get; set; }
        protected string ServerGroup { get; set; }

        private IServersFetcher ServersFetcher { get; set; }
        private ILocalMiscData LocalMiscData { get; set; }
        private Location actualLocation;
        private ICollection<Server> serverList;
        private Server lastConnectedServer;
        private ICollection<Server> serverChildrenList;
        private ICollection<Server> recentLocationList;
        private Server recentServer;
        private ICollection<Server> smartServerList;
        /// <summary>
        /// Built by SetLocation from MainServers; the first element is dequeued as the smart server
        /// and the rest stay queued.
        /// </summary>
        private Queue<SmartServer> Servers { get; set; }
        /// <summary>
        /// Every candidate from SetLocation, sorted by ascending Distance.
        /// </summary>
        private List<SmartServer> MainServers { get; set; }
        private ICollection<Server> recommendedFavoriteList;
        private bool areChildrenVisible;

        public RecommendedListViewModel(IRecommendedListView view, ILocalMiscData localData) : base(view)
        {
            // The servers fetcher is resolved once here and used later only to toggle favorites by
            // server Id.
            ServersFetcher = IoC.Get<IServersFetcher>();
            LocalMiscData = localData;

        }

        public void Initialize()
        {
            ServerGroup = "Favorites";
            RefreshList();
        }

        /// <summary>
        /// The steps run in order: AllServers is reset, favorites are reloaded, children are shown,
        /// and the recent location is set. SetLocation is started last and is not awaited, so
        /// ActualLocation and SmartServerList may still hold old values when this returns.
        /// </summary>
        public virtual void RefreshList()
        {
            AllServers = new List<Server>();

            // Fetch from the settings

            RecommendedFavoriteList = new ObservableCollection<Server>(LocalMiscData.GetFavorites() ?? new List<Server>());
            AreChildrenVisible = true;

            SetRecentLocation();
            SetLocation(true);
        }

        /// <summary>
        /// After this method, RecentLocationList holds the last connected server, or nothing before
        /// the first connection. A new collection is assigned, so bindings receive a
        /// PropertyChanged notification rather than collection events.
        /// </summary>
        public void SetRecentLocation()
        {
            Server lastServer = LocalMiscData.GetLastConnectedServer();
            

                if (RecentLocationList == null)
                {
                    RecentLocationList = new ObservableCollection<Server>();
                }

            RecentLocationList.Clear();

                List<Server> locationList = new List<Server>();

                RecentLocationList.ToList().ForEach(x =>
                {
                    locationList.Add(x);
                });
                if (lastServer != null)
                    locationList.Add(lastServer);
                RecentLocationList = new ObservableCollection<Server>(locationList);




            // This is a second read from local data, assigned through the property so that the
            // latency rule in its setter runs and bindings are notified.
            RecentServer = LocalMiscData.GetLastConnectedServer();
        }

        /// <summary>
        /// A failure in FetchLocation is not seen by RefreshList, because nothing awaits this
        /// method. When the fetch returns null, nothing in this method changes.
        /// </summary>
        private async void SetLocation(bool setActual = false, int retries = 3)
        {
            var location = await IoC.Get<ILocationFetcher>().FetchLocation();
            if (location != null)
            {
                // Only ActualLocation and the retries depend on this callback. The smart-server
                // selection below uses the fetched location directly, even one without a country.
                ExecuteOnUIThread(() =>
                {
                    if (setActual)
                    {
                        // When setActual is true, a location without a country starts a fresh
                        // fetch, at most three more times, instead of being stored, so
                        // ActualLocation only ever receives a location with a country.
                        if (string.IsNullOrEmpty(location?.Country))
                        {
                            if (retries > 0)
                                SetLocation(setActual, retries - 1);
                            return;
                        }

                        ActualLocation = location;
                        return;
                    }
                    else if (location.IP == ActualLocation?.IP)
                    {
                        SetLocation(false);
                    }
                });


                // The candidates come from the countries view model's list. If that list is null,
                // no smart server can be chosen.
                var alllist = IoC.Get<ICountriesViewModel>().ServerList ?? new List<Server>();

                // The copy is taken so the loop works on its own list, not on the countries view
                // model's collection.
                var distanceAndSpeedList = alllist.ToList();

                var smartList = new List<SmartServer>();

                // Each candidate is wrapped with the fetched location. The wrappers are later
                // added where a Server is expected.
                foreach (var server in distanceAndSpeedList)
                {

                    smartList.Add(new SmartServer(server, location));
                }

                // A saved smart-connect server takes precedence. In that branch the
                // distance-sorted candidates built above are not used.
                var smartConnect = LocalMiscData.GetSmartConnectServer();
                if (smartConnect != null)
                {
                    if (SmartServerList == null)
                    {
                        SmartServerList = new ObservableCollection<Server>();
                    }

                    SmartServerList.Clear();
                    SmartServerList.Add(LocalMiscData.GetSmartConnectServer());
                    IoC.Get<ISmartConnectViewModel>().SmartServer = LocalMiscData.GetSmartConnectServer();
                }
                else
                {
                    // OrderBy is stable, so ties keep the server-list order. For example, with
                    // distances 120, 40, 40, the first server at 40 is chosen.
                    MainServers = smartList.OrderBy(x => x.Distance).ToList();
                    Servers = new Queue<SmartServer>(MainServers);
                    // With no candidates this gives null. SmartServerList then keeps its previous
                    // contents, while the smart-connect view model still receives null.
                    SmartServer nextSmartServer = Servers.Any() ? Servers.Dequeue() : null;
                    if (nextSmartServer != null)
                    {
                        if (SmartServerList == null)
                        {
                            SmartServerList = new ObservableCollection<Server>();
                        }

                        SmartServerList.Clear();
                        SmartServerList.Add(nextSmartServer);
                    }
                    IoC.Get<ISmartConnectViewModel>().SmartServer = nextSmartServer;
                }
            }
        }

        private void ListFavorites()
        {
            var favorites = IoC.Get<ILocalMiscData>().GetFavorites() ?? new List<Server>();
            if (favorites == null)
            {
                return;
            }

            // Matching uses ServerName only. The flag is set on the entry in
            // RecommendedFavoriteList, not on the saved favorite.
            favorites.ForEach(server =>
            {
                var match = RecommendedFavoriteList?.FirstOrDefault(x => x.ServerName == server.ServerName);
                if (match != null)
                {
                    match.IsFavourited = true;
                }
            });
        }

        /// <summary>
        /// In the code shown, this is assigned only by SetLocation, and only with a location that
        /// has a country.
        /// </summary>
        public Location ActualLocation
        {
            get
            {
                return actualLocation;
            }
            set
            {
                actualLocation = value;
                OnPropertyChanged();
            }
        }
        public ICollection<Server> ServerList
        {
            get
            {
                return serverList;
            }
            set
            {
                serverList = value;
                OnPropertyChanged();
            }
        }
        public Server LastConnectedServer
        {
            get
            {
                return lastConnectedServer;
            }
            set
            {
                lastConnectedServer = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Filled by the ShowChildren command. Reset clears IsFavourited on its entries.
        /// </summary>
        public ICollection<Server> ServerChildrenList
        {
            get
            {
                return serverChildrenList;
            }
            set
            {
                serverChildrenList = value;
                OnPropertyChanged();
            }
        }
        public ICollection<Server> RecentLocationList
        {
            get
            {
                return recentLocationList;
            }
            set
            {
                recentLocationList = value;
                OnPropertyChanged();
            }
        }
        public Server RecentServer
        {
            get
            {
                return recentServer;
            }
            set
            {
                recentServer = value;
                // When the server has an IP and Constants.HideLatency is set, its ms value is cleared
                // on the same instance the caller passed in.
                if (value != null && value.Ip != null)

                    if (Constants.HideLatency == true)
                    {

                        recentServer.ms = null;
                    }

                OnPropertyChanged();
            }
        }
        /// <summary>
        /// SetLocation creates this once as an ObservableCollection and afterwards clears and
        /// refills it, so later changes reach bindings as collection events. RecentLocationList
        /// instead gets a new collection each time.
        /// </summary>
        public ICollection<Server> SmartServerList
        {
            get
            {
                return smartServerList;
            }
            set
            {
                smartServerList = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// RefreshList and AddToFavorites replace this with a fresh collection read from local
        /// data. RemoveFromFavorites and UpdateFavoritesInSettings cast it to ObservableCollection,
        /// so any other collection type makes them act on null.
        /// </summary>
        public ICollection<Server> RecommendedFavoriteList
        {
            get
            {
                return recommendedFavoriteList;
            }
            set
            {
                recommendedFavoriteList = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each read of the property builds a new command. The children list is set before
        /// visibility is raised, so the view shows the new list.
        /// </summary>
        public virtual ICommand ShowChildren { get { return new RelayCommand<Server>(server => { ServerChildrenList = GetServerChildren(server); AreChildrenVisible = true; }); } }
        public virtual ICommand ConnectToServer { get { return new RelayCommand<Server>(server => IoC.Get<IHomeViewModel>().ConnectVpn(server)); } }
        
        /// <summary>
        /// Auto is turned into a concrete protocol name, because stored servers carry a concrete
        /// protocol. The result is null when AllServers is null or when nothing matches both
        /// protocol and ServerName.
        /// </summary>
        public Server GetServer(Server server, string protocol)
        {
            if (protocol == ProtocolUI.Auto.ToString())
            {
                protocol = ProtocolUI.Auto.ToMappedProtocolName();
            }
            return AllServers?.FirstOrDefault(x => x.Protocol == protocol && x.ServerName == server.ServerName);
        }
        public void AddToFavorites(Server server)
        {

            // The favorites are reloaded from local data, which discards any unsaved in-memory
            // changes. The property and favlist then share one collection, so the Add below also
            // updates the bound list.
            var favlist = RecommendedFavoriteList = new ObservableCollection<Server>(LocalMiscData.GetFavorites() ?? new List<Server>());

            if (favlist != null)
            {
                // Duplicates are detected by ServerName together with Name. If the server is
                // already present, nothing is saved and neither the other view model nor the provider
                // is told.
                if (!favlist.Any(x => x.ServerName == server.ServerName && x.Name == server.Name))
                {
                    favlist?.Add(server);
                    // Saving must come after the Add, because the whole current list is written.
                    UpdateFavoritesInSettings();
                    IoC.Get<IFavoriteServersViewModel>().AddToFavorites(server);
                    ServersFetcher.ToggleFavorite(server.Id);

                }
            }
        }
        /// <summary>
        /// Unlike AddToFavorites, this works on the in-memory list without reloading it. Only the
        /// first entry that matches both ServerName and Name is removed. When nothing matches, no
        /// settings, view model or fetcher are touched.
        /// </summary>
        public void RemoveFromFavorites(Server server)
        {
            var favs = RecommendedFavoriteList as ObservableCollection<Server>;
            var entry = favs?.FirstOrDefault(x => x.ServerName == server.ServerName && x.Name == server.Name);
            if (entry != null)
            {

                favs?.Remove(entry);
                UpdateFavoritesInSettings();
                IoC.Get<IFavoriteServersViewModel>().RemoveFromFavorites(server);
                ServersFetcher.ToggleFavorite(server.Id);
            }
        }
        /// <summary>
        /// The action depends on the server's IsFavourited value: true adds the server to favorites
        /// and false removes it.
        /// </summary>
        public virtual ICommand MarkFavorite
        {
            get
            {
                return new RelayCommand<Server>(server =>
                {
                    if (server.IsFavourited)
                    {
                        AddToFavorites(server);
                    }
                    else
                    {
                        RemoveFromFavorites(server);
                    }
                });
            }
        }
        private void UpdateFavoritesInSettings()
        {
            // A separate list is saved, not the bound collection.
            LocalMiscData.SetFavorites((RecommendedFavoriteList as ObservableCollection<Server>)?.ToList());
        }
        /// <summary>
        /// AreChildrenHidden is computed from this value, so both notifications are raised.
        /// </summary>
        public bool AreChildrenVisible
        {
            get
            {
                return areChildrenVisible;
            }
            set
            {
                areChildrenVisible = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(AreChildrenHidden));
            }
        }
        public bool AreChildrenHidden
        {
            get
            {
                return !AreChildrenVisible;
            }
        }
        /// <summary>
        /// Only visibility changes here; ServerChildrenList keeps its entries.
        /// </summary>
        public virtual void ShowParentServers()
        {
            AreChildrenVisible = false;
        }
        /// <summary>
        /// A child is a server with the same Country and the protocol currently selected in the UI,
        /// with Auto mapped as GetServer does. Children are sorted by ServerName.
        /// </summary>
        protected List<Server> GetServerChildren(Server server)
        {
            return AllServers.Where(x => x.Country == server.Country && x.Protocol == GetSelectedProtocolOnUI()).OrderBy(x => x.ServerName).ToList();
        }
        protected override string GetSelectedProtocolOnUI()
        {
            string protocol = base.GetSelectedProtocolOnUI();
            if (protocol == ProtocolUI.Auto.ToString())
            {
                protocol = ProtocolUI.Auto.ToMappedProtocolName();
            }

            return protocol;
        }

        /// <summary>
        /// The base reset runs first. Then the favourite flag is cleared on the shown children,
        /// skipping null entries, while the saved favorites stay as they are.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            if (ServerChildrenList == null)
            {
                return;
            }
            foreach (var server in ServerChildrenList)
            {
                if (server != null)
                {
                    server.IsFavourited = false;
                }
            }
        }
    }
}
