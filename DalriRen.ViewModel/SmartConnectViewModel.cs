using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using DalriRen.Common.Models;
using System.Collections.Generic;
using System.Windows.Input;

namespace DalriRen.ViewModel
{
    /// <summary>
    /// Which server the connect button and connect-on-launch use: the recommended one (the stored
    /// smart-connect server, else the nearest) or the last one connected.
    /// </summary>
    public class SmartConnectViewModel : BaseViewModel, ISmartConnectViewModel
    {
        public const string Recommended = "Recommended";
        public const string Recent = "Recent";

        private Server smartServer;

        private ILocalMiscData LocalMiscData { get; set; }

        public SmartConnectViewModel(ISmartConnectView view, ILocalMiscData localMiscData) : base(view)
        {
            LocalMiscData = localMiscData;
        }

        public Server SmartServer
        {
            get { return smartServer; }
            set { smartServer = value; OnPropertyChanged(); OnPropertyChanged(nameof(ServerToConnect)); }
        }

        public IEnumerable<string> Options { get; } = new[] { Recommended, Recent };

        public string SelectedOption
        {
            get { return LocalMiscData.GetSelectedSmartConnectOption() ?? Recommended; }
            set { LocalMiscData.SetSmartConnectOption(value); OnPropertyChanged(); OnPropertyChanged(nameof(ServerToConnect)); }
        }

        public Server ServerToConnect => SelectedOption == Recent
            ? LocalMiscData.GetLastConnectedServer() ?? SmartServer
            : SmartServer ?? LocalMiscData.GetSmartConnectServer() ?? LocalMiscData.GetLastConnectedServer();

        public ICommand ChooseServer => new RelayCommand(() =>
        {
            IoC.Get<ISmartConnectSearchableServersListViewModel>().RefreshList(null);
            ChangeMainChild<ISmartConnectSearchableServersListViewModel>();
        });

        public ICommand Back => new RelayCommand(() => ChangeMainChild<ISettingsViewModel>());

        public override void Reset()
        {
            SmartServer = null;
        }
    }
}
