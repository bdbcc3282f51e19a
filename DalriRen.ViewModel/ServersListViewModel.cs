using DalriRen.Common.Enums;
using DalriRen.Common.Helpers;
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
    /// <summary>
    /// A list of servers of the cached group for the protocol chosen on screen, with a country's
    /// servers shown as its children.
    /// </summary>
    public class ServersListViewModel : BaseViewModel, IServersListViewModel
    {
        private ICollection<Server> serverList;
        private ICollection<Server> serverChildrenList;
        private bool areChildrenVisible;

        protected List<Server> AllServers { get; set; }
        protected string ServerGroup { get; set; }

        public ServersListViewModel(IServersListView view) : base(view)
        {
        }

        public ICollection<Server> ServerList
        {
            get { return serverList; }
            set { serverList = value; OnPropertyChanged(); }
        }

        public ICollection<Server> ServerChildrenList
        {
            get { return serverChildrenList; }
            set { serverChildrenList = value; OnPropertyChanged(); }
        }

        public bool AreChildrenVisible
        {
            get { return areChildrenVisible; }
            set
            {
                areChildrenVisible = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(AreChildrenHidden));
            }
        }

        public bool AreChildrenHidden => !AreChildrenVisible;

        /// <summary>
        /// Every server of the group for the chosen protocol, by country and name.
        /// </summary>
        public virtual void RefreshList(string sortType)
        {
            AllServers = IoC.Get<ILocalServers>()?.GetServerCollection()?.FirstOrDefault(x => x.Name == ServerGroup || x.Name == "Servers")?.Servers;
            ServerList = new ObservableCollection<Server>(AllServers?.Where(x => x.Protocol == GetSelectedProtocolOnUI()).OrderBy(x => x.Country).ThenBy(x => x.ServerName) ?? Enumerable.Empty<Server>());
        }

        public virtual ICommand ShowChildren { get { return new RelayCommand<Server>(server => { ServerChildrenList = GetServerChildren(server); AreChildrenVisible = true; }); } }
        public virtual ICommand ShowParentServers { get { return new RelayCommand(() => AreChildrenVisible = false); } }
        public virtual ICommand ConnectToServer { get { return new RelayCommand<Server>(server => IoC.Get<IHomeViewModel>().ConnectVpn(server)); } }
        public ICommand MarkFavorite => (IoC.Get<IRecommendedListViewModel>() as RecommendedListViewModel)?.MarkFavorite;

        protected List<Server> GetServerChildren(Server server)
        {
            return AllServers?.Where(x => x.Country == server.Country && x.Protocol == GetSelectedProtocolOnUI()).OrderBy(x => x.ServerName).ToList() ?? new List<Server>();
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

        public override void Reset()
        {
            base.Reset();
            AllServers = null;
            ServerList = null;
            ServerChildrenList = null;
        }
    }
}
