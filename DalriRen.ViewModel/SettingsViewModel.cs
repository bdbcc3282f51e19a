using DalriRen.Common.Enums;
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IRemoteData;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using DalriRen.Common.Models;
using DalriRen.ViewModel.SignalR;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DalriRen.ViewModel
{
    /// <summary>
    /// The settings screen: links to the other setting screens, help and account, the
    /// notifications, the version, and auto-connect with the nearby Wi-Fi networks the user trusts.
    /// </summary>
    public class SettingsViewModel : BaseViewModel, ISettingsViewModel
    {
        private ObservableCollection<SetTrustedLocation> wifiNetworks = new ObservableCollection<SetTrustedLocation>();
        private ObservableCollection<NotificationData> notifications;
        private bool isScanning;
        private string lastNetwork;

        private ILocalMiscData LocalMiscData { get; set; }
        private ILocalUserData LocalUserData { get; set; }
        private IRemoteServers RemoteServers { get; set; }

        public SettingsViewModel(ISettingsView view, ILocalMiscData localMiscData, ILocalUserData localUserData, IRemoteServers remoteServers) : base(view)
        {
            LocalMiscData = localMiscData;
            LocalUserData = localUserData;
            RemoteServers = remoteServers;
            view.OnLoaded += (sender, e) => (Account as AccountViewModel)?.Refresh();
        }

        #region Screens and links

        public IHelpSettingsViewModel Help => IoC.Get<IHelpSettingsViewModel>();
        public IAccountViewModel Account => IoC.Get<IAccountViewModel>();
        public string VersionNumber => Constants.AppVersion.ToString();

        public ICommand OpenSetting => new RelayCommand(() => ChangeMainChild<ISettingViewModel>());
        public ICommand OpenSmartConnect => new RelayCommand(() => ChangeMainChild<ISmartConnectViewModel>());
        public ICommand Back => new RelayCommand(() => ChangeMainChild<IHomeViewModel>());

        #endregion

        #region Notifications

        public ObservableCollection<NotificationData> Notifications
        {
            get { return notifications; }
            set { notifications = value; OnPropertyChanged(); }
        }

        public ICommand LoadNotifications => new RelayCommand(() => TaskHelper.ExecuteAsync(async () =>
        {
            var response = await RemoteServers.GetNotifications(LocalUserData.GetToken());
            ExecuteOnUIThread(() => Notifications = new ObservableCollection<NotificationData>(response?.Data ?? new List<NotificationData>()));
        }));

        #endregion

        #region Auto-connect

        public bool IsAutoConnectEnabled
        {
            get { return LocalMiscData.GetAutoNetworkMainEnable(); }
            set { LocalMiscData.SetAutoNetworkMainEnable(value); OnPropertyChanged(); }
        }

        public bool IsAutoDisconnectEnabled
        {
            get { return LocalMiscData.GetAutoDisconnectLocationMainEnable(); }
            set { LocalMiscData.SetAutoDisconnectLocationMainEnable(value); OnPropertyChanged(); }
        }

        /// <summary>
        /// The nearby networks, each with whether the user trusts it.
        /// </summary>
        public ObservableCollection<SetTrustedLocation> WifiNetworks
        {
            get { return wifiNetworks; }
            set { wifiNetworks = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Stores the network's trusted state as its check box now shows it.
        /// </summary>
        public ICommand ToggleTrusted => new RelayCommand<SetTrustedLocation>(network =>
            LocalMiscData.SetSSIDTrustedData(new SetTrustedLocation { ssid = network.ssid, isTrusted = network.isTrusted }));

        /// <summary>
        /// Scans the nearby networks off the UI thread. On joining another network, auto-connect
        /// dials when it is untrusted, and auto-disconnect ends the connection when it is trusted.
        /// </summary>
        public void LoadWifiNetworks()
        {
            if (isScanning)
                return;
            isScanning = true;
            Task.Run(() =>
            {
                var nearby = ReadNetsh("wlan show networks", @"^\s*SSID \d+\s*:\s*(.*)$");
                var current = ReadNetsh("wlan show interfaces", @"^\s*SSID\s*:\s*(.*)$").FirstOrDefault();
                var trusted = LocalMiscData.GetSSIDTrustedData() ?? new List<SetTrustedLocation>();
                ExecuteOnUIThread(() =>
                {
                    WifiNetworks = new ObservableCollection<SetTrustedLocation>(nearby.Select(x => new SetTrustedLocation { ssid = x, isTrusted = trusted.Any(t => t.ssid == x) }));
                    if (current != lastNetwork && current != null && LocalUserData.GetUserInfo() != null)
                        ApplyAutoConnect(trusted.Any(t => t.ssid == current));
                    lastNetwork = current;
                    isScanning = false;
                });
            });
        }

        private void ApplyAutoConnect(bool isTrusted)
        {
            var home = IoC.Get<IHomeViewModel>();
            if (!isTrusted && IsAutoConnectEnabled && home.VpnStateUI == VpnStateUI.Disconnected)
                home.ConnectVpn(IoC.Get<ISmartConnectViewModel>().ServerToConnect);
            else if (isTrusted && IsAutoDisconnectEnabled && home.VpnStateUI == VpnStateUI.Connected)
                IoC.Get<SignalRClient>().DisconnectVpn();
        }

        /// <summary>
        /// The SSIDs that a netsh report lists; none where netsh or Wi-Fi is missing.
        /// </summary>
        private static List<string> ReadNetsh(string arguments, string pattern)
        {
            try
            {
                using (var process = Process.Start(new ProcessStartInfo("netsh", arguments) { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true }))
                {
                    var output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return Regex.Matches(output, pattern, RegexOptions.Multiline).Cast<Match>()
                        .Select(x => x.Groups[1].Value.Trim()).Where(x => x.Length > 0).Distinct().ToList();
                }
            }
            catch
            {
                return new List<string>();
            }
        }

        #endregion
    }
}
