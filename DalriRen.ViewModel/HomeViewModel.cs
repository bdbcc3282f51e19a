using DalriRen.Common.Enums;
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.IDataFetcher;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using DalriRen.Common.Models;
using DalriRen.ViewModel.SignalR;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VPN.Common.EventArgs;
using VPN.Common.Interfaces;
using VPN.Common.Models;
using ErrorEventArgs = VPN.Common.EventArgs.ErrorEventArgs;

namespace DalriRen.ViewModel
{
    /// <summary>
    /// The home screen and the centre of the app: it dials through the VPN service
    /// (SignalRClient) and follows the connection through the service's events.
    /// </summary>
    public class HomeViewModel : BaseViewModel, IHomeViewModel, IEventListener
    {
        private VpnStateUI vpnStateUI;
        private bool isFeedbackVisible;
        private Server currentServer;

        private IVpnManager VpnManager { get; set; }
        private ILocalMiscData LocalMiscData { get; set; }
        private ILocalUserData LocalUserData { get; set; }

        public HomeViewModel(IHomeView view, SignalRClient signalRClient, ILocalMiscData localMiscData, ILocalUserData localUserData) : base(view)
        {
            VpnManager = signalRClient;
            LocalMiscData = localMiscData;
            LocalUserData = localUserData;
            signalRClient.Initialize(this).ContinueWith(t => Logger.Log(t.Exception), TaskContinuationOptions.OnlyOnFaulted);

            // The lists follow the cached servers each time home shows, after a new sign-in too.
            view.OnLoaded += (sender, e) =>
            {
                IoC.Get<ICountriesViewModel>().RefreshList("Alphabetically");
                RecommendedList.Initialize();
                IoC.Get<IFavoriteServersViewModel>().RefreshList(null);
            };
            if (LocalMiscData.GetConnectOnLaunch())
                ConnectVpn(IoC.Get<ISmartConnectViewModel>().ServerToConnect);
        }

        #region Properties

        public IRecommendedListViewModel RecommendedList => IoC.Get<IRecommendedListViewModel>();

        public VpnStateUI VpnStateUI
        {
            get { return vpnStateUI; }
            private set { vpnStateUI = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The server being dialled or connected.
        /// </summary>
        public Server CurrentServer
        {
            get { return currentServer; }
            private set { currentServer = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Set once a connection is up; the home view then points at the feedback button.
        /// </summary>
        public bool IsFeedbackVisible
        {
            get { return isFeedbackVisible; }
            set { isFeedbackVisible = value; OnPropertyChanged(); }
        }

        #endregion

        #region Commands

        public ICommand Connect => new RelayCommand(() => ConnectVpn(IoC.Get<ISmartConnectViewModel>().ServerToConnect));
        public ICommand Disconnect => new RelayCommand(() => VpnManager.DisconnectVpn());
        public ICommand Cancel => new RelayCommand(() => VpnManager.CancelVpnConnection());
        public ICommand OpenServers => new RelayCommand(() => ChangeMainChild<IServersViewModel>());
        public ICommand OpenSettings => new RelayCommand(() => ChangeMainChild<ISettingsViewModel>());

        #endregion

        #region Connection

        /// <summary>
        /// Dials the server with its own protocol and the stored settings. With ad-block on the
        /// server's DNS is used, else Google's.
        /// </summary>
        public void ConnectVpn(Server server)
        {
            if (server == null)
                return;

            var dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DalriRen");
            var programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            var wireguard = LocalMiscData.GetWireguardData();

            var properties = new VpnProperties
            {
                HostAddress = server.Ip,
                Protocol = server.Protocol,
                RPort = server.Port,
                CaFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OpenVpn", "ca.crt"),
                TlsFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OpenVpn", "ta.key"),
                LogFilePath = Path.Combine(dataFolder, "openvpn.log"),
                StatusFilePath = Path.Combine(dataFolder, "openvpn.status"),
                AdBlockDNS = LocalMiscData.GetEnableAdBlock() ? server.Dns : "8.8.8.8",
                OpenVpnExePath = Path.Combine(programFiles, "OpenVPN", "bin", "openvpn.exe"),
                WireGuardExePath = Path.Combine(programFiles, "WireGuard", "wireguard.exe"),
                WireGuardConfigFilePath = Path.Combine(dataFolder, "DalriRenWireGuard.conf"),
                InterfaceKey = wireguard?.Key,
                InterfaceIP = wireguard?.Ip,
                WireGuardKey = server.WgKey,
                IsSplitTunnelingEnabled = LocalMiscData.GetSplitTunnellingStatus(),
                SplitTunnelingApps = LocalMiscData.GetSplitTunnelingApps().Where(x => x.IsSelected).Select(x => x.CompleteExePath).ToArray(),
                IsIKSEnabled = LocalMiscData.GetIKSStatus(),
            };
            var credentials = new Credentials
            {
                Username = LocalUserData.GetUserInfo()?.Email,
                Password = LocalUserData.GetPassword()
            };

            CurrentServer = server;
            VpnStateUI = VpnStateUI.Connecting;
            VpnManager.ConnectVpn(properties, credentials);
        }

        public void AddSplitTunnelingApplications(string[] applicationNames)
        {
            VpnManager.AddSplitTunnelingApplications(applicationNames);
        }

        public void RemoveSplitTunnelingApplications(string[] applicationNames)
        {
            VpnManager.RemoveSplitTunnelingApplications(applicationNames);
        }

        #endregion

        #region IEventListener

        public void OnConnecting(ConnectingEventArgs e)
        {
            VpnStateUI = VpnStateUI.Connecting;
        }

        public void OnConnected(ConnectedEventArgs e)
        {
            VpnStateUI = VpnStateUI.Connected;
            LocalMiscData.SetLastConnectedServer(CurrentServer);
            IsFeedbackVisible = true;
            IoC.Get<IServersFetcher>()?.ShowNotification("Connected to " + CurrentServer?.Name);
        }

        /// <summary>
        /// The service reports no state of its own beyond the other events.
        /// </summary>
        public void OnStateChanged(StateChangedEventArgs e)
        {
        }

        /// <summary>
        /// A drop (not asked for) dials the same server again when redial is on; otherwise the user
        /// is told, and with the kill switch on may lift its block.
        /// </summary>
        public void OnDisconnected(DisconnectedEventArgs e)
        {
            VpnStateUI = VpnStateUI.Disconnected;
            if (e.IsRequested)
                return;
            if (LocalMiscData.GetRedialOnDrop())
            {
                ConnectVpn(CurrentServer);
                return;
            }
            if (e.IsIKSEnabled)
                ShowDialog("Connection lost", "The kill switch blocks the internet until you connect again.", new KeyValuePair<string, ICommand>("Disable kill switch", new RelayCommand(() => VpnManager.DisableIKS())), new KeyValuePair<string, ICommand>("OK", null));
            else
                ShowDialog("Connection lost", "The VPN connection dropped.");
        }

        public void OnCancelled(DisconnectedEventArgs e)
        {
            VpnStateUI = VpnStateUI.Disconnected;
        }

        public void OnDialError(ErrorEventArgs e)
        {
            VpnStateUI = VpnStateUI.Disconnected;
            ShowDialog("Connection failed", e.Message);
        }

        #endregion

        /// <summary>
        /// Signing out ends the connection.
        /// </summary>
        public override void Reset()
        {
            if (VpnStateUI == VpnStateUI.Connected)
                VpnManager.DisconnectVpn();
            else if (VpnStateUI == VpnStateUI.Connecting)
                VpnManager.CancelVpnConnection();
            CurrentServer = null;
            IsFeedbackVisible = false;
        }
    }
}
