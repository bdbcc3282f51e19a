/*
 * Main window logic for a WPF VPN client. After login it downloads a server list, filters it by
 * the protocol combo index, and connects in one of three ways. Indexes 1–3 build and dial a
 * Windows RAS phone book entry. Indexes 4–5 launch an external openvpn process and poll its log
 * and status files on one-second DispatcherTimers. Index 6 drives ConfigOpenConnect and polls its
 * standard output. OnConnecting, OnConnected and OnDefault set the shared UI state, and the text
 * of LblStatus acts as the connection state that EstablishConnection, Connection_Tick and
 * RasBytes_Tick test before acting.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using DotRas;
using Exceptionless;
using DalriRen.Configuration;
using DalriRen.Model;
using DalriRen.Model.Account;
using DalriRen.Properties;
using DalriRen.Utils;
using DalriRen.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Clipboard = System.Windows.Clipboard;
using Drawing = System.Drawing;
using Forms = System.Windows.Forms;

namespace DalriRen.View
{
    /// <inheritdoc cref="Window" />
    /// <summary>
    ///     Interaction logic for FrmMain.xaml
    /// </summary>
    public sealed partial class FrmMain : IDisposable
    {
        /// <summary>
        /// Master server list filled by GetServers. Every protocol filter, country search,
        /// favourite toggle and selected-server lookup reads from it. GetServers empties it and
        /// refills it on each fetch, so any list bound to an older query result must be rebound to
        /// show new data.
        /// </summary>
        private readonly List<Servers> _lstservers = new List<Servers>();
        /// <summary>
        /// Filled only by GetFavouriteServers from the favourites endpoint. Its items are separate
        /// objects from those in _lstservers. It is shown only when the protocol combo is at index
        /// 7.
        /// </summary>
        private readonly List<Servers> _lstFavouriteservers = new List<Servers>();

        #region "Members"

        /// <summary>
        ///     Initializes a new instance of the <see cref="RasDialer" /> class.
        /// </summary>
        public RasDialer Dialer = new RasDialer();

        /// <summary>
        ///     Initializes a new instance of the <see cref="RasPhoneBook" /> class.
        /// </summary>
        public RasPhoneBook PhoneBook = new RasPhoneBook();

        /// <summary>
        /// Started by OnConnected. Each tick checks whether the status label reads the reconnecting
        /// message and whether any network is still available.
        /// </summary>
        public DispatcherTimer Connection { get; } = new DispatcherTimer();

        /// <summary>
        /// Its completion handler, GetData_RunWorkerCompleted, builds the tray menu and checks that
        /// the bundled openvpn.exe is present.
        /// </summary>
        public BackgroundWorker GetData { get; } = new BackgroundWorker();

        public DispatcherTimer NewsTracker { get; } = new DispatcherTimer();

        /// <summary>
        /// Tray icon. It becomes visible when Window_Closing hides the window, a double-click
        /// restores the window, and its context menu is built once GetData completes.
        /// </summary>
        public Forms.NotifyIcon Ni { get; } = new Forms.NotifyIcon();

        /// <summary>
        /// Polls the OpenConnect process output once per second until a connected state line is
        /// seen or the process output becomes unavailable.
        /// </summary>
        public DispatcherTimer OpenConnectLogs { get; } = new DispatcherTimer();

        /// <summary>
        /// Once per second, re-reads the OpenVPN status file to refresh the sent and received byte
        /// labels.
        /// </summary>
        public DispatcherTimer OpenVpnBytes { get; } = new DispatcherTimer();

        /// <summary>
        /// Once per second, re-reads the whole OpenVPN log file and reacts to known log lines until
        /// a terminal line stops it.
        /// </summary>
        public DispatcherTimer OpenVpnLogs { get; } = new DispatcherTimer();

        /// <summary>
        /// Once per second, reads the transfer statistics of the active RAS connection named
        /// EntryName. It is started only by a successful dial.
        /// </summary>
        public DispatcherTimer RasBytes { get; } = new DispatcherTimer();

        /// <summary>
        /// Five-second check that the VPN address is still bound locally. The tick handler stops
        /// it, and CheckVpnip restarts it only while the address is found, so it keeps running only
        /// as long as the VPN stays up.
        /// </summary>
        public DispatcherTimer VpnKillSearch { get; } = new DispatcherTimer();

        /// <summary>
        /// Reset to false at the start of every CheckVpnip run. It is set only when a local IPv4
        /// address equals Vpnip.
        /// </summary>
        private bool _isVpnOn;
        /// <summary>
        /// Holds the favourite flag read from a server just before UpdateFavouriteServers flips it.
        /// </summary>
        private bool _isfav = true;

        #endregion

        /// <summary>
        /// Application base directory. Data, asset and bundled-tool paths are formed by appending
        /// relative paths such as "data\status.dat" directly to it.
        /// </summary>
        private static readonly string RootPath = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Static and shared across instances. LstServersSelected empties it whenever a new server
        /// is double-clicked.
        /// </summary>
        public static List<Servers> ListSelectedServer = new List<Servers>();
        public static ObservableCollection<NetworkInterfaceCard> NetInterfaceList = new ObservableCollection<NetworkInterfaceCard>();
        public static ObservableCollection<string> TcpPortsDefault = new ObservableCollection<string>();
        public static ObservableCollection<string> UdpPortsDefault = new ObservableCollection<string>();

        /// <summary>
        /// Protocol combo index captured when a server is chosen or a connection starts.
        /// EstablishConnection switches on this value, so the protocol used is the one captured
        /// last: 1–3 for RAS, 4 for TCP, 5 for UDP and 6 for OpenConnect.
        /// </summary>
        private int _proto;
        /// <summary>
        /// OpenVPN argument string built by ConfigOpenVpn. Connection_Tick resumes OpenVPN log
        /// polling only when this has been built.
        /// </summary>
        private string _server;

        public const string AppName = "DalriRen";

        public const string AppVersion = "1.0.0.0";

        public const string ShortcutName = "DalriRen v1.0";

        /// <summary>
        /// Name used for the RAS phone book entry and for matching active RAS connections. It is
        /// also the value name written under the current user's Run key, so DisconnectDial,
        /// RasBytes_Tick and the registry helpers all depend on it.
        /// </summary>
        public const string EntryName = "DalriRen";

        /// <summary>
        ///     Gets or sets the connected yes.
        /// </summary>
        /// <value>
        ///     The connected yes.
        /// </value>
        public static bool ConnectedYes { get; set; }

        /// <summary>
        ///     Gets or sets the ca.
        /// </summary>
        /// <value>
        ///     The ca.
        /// </value>
        public string Ca { get; set; }

        /// <summary>
        ///     Gets or sets the cnn.
        /// </summary>
        /// <value>
        ///     The CNN.
        /// </value>
        private RasConnection Cnn { get; set; }

        /// <summary>
        ///     Gets or sets the default server.
        /// </summary>
        /// <value>
        ///     The default server.
        /// </value>
        public Servers DefaultServer { get; set; }

        /// <summary>
        ///     Gets or sets the ip server.
        /// </summary>
        /// <value>
        ///     The ip server.
        /// </value>
        public string IpServer { get; set; }

        /// <summary>
        ///     Gets or sets the l data.
        /// </summary>
        /// <value>
        ///     The l data.
        /// </value>
        public string LData { get; set; }

        /// <summary>
        ///     Gets or sets the l port.
        /// </summary>
        /// <value>
        ///     The l port.
        /// </value>
        public string LPort { get; set; }

        /// <summary>
        ///     Gets or sets the protocl.
        /// </summary>
        /// <value>
        ///     The protocl.
        /// </value>
        public string Proto { get; set; }

        /// <summary>
        ///     Gets or sets the read data.
        /// </summary>
        /// <value>
        ///     The read data.
        /// </value>
        public string ReadData { get; set; }

        /// <summary>
        ///     Gets or sets the received bytes.
        /// </summary>
        /// <value>
        ///     The received bytes.
        /// </value>
        public double ReceivedBytes { get; set; }

        /// <summary>
        ///     Gets or sets the r port.
        /// </summary>
        /// <value>
        ///     The r port.
        /// </value>
        public string RPort { get; set; }

        /// <summary>
        ///     Gets or sets the selected server.
        /// </summary>
        /// <value>
        ///     The selected server.
        /// </value>
        public Servers SelectedServer { get; set; }

        /// <summary>
        ///     Gets or sets the sent bytes.
        /// </summary>
        /// <value>
        ///     The sent bytes.
        /// </value>
        public double SentBytes { get; set; }

        /// <summary>
        ///     Gets or sets the server tcp.
        /// </summary>
        /// <value>
        ///     The server tcp.
        /// </value>
        public string ServerTcp { get; set; }

        /// <summary>
        ///     Gets or sets the server UDP.
        /// </summary>
        /// <value>
        ///     The server UDP.
        /// </value>
        public string ServerUdp { get; set; }

        /// <summary>
        ///     Gets or sets the TLS.
        /// </summary>
        /// <value>
        ///     The TLS.
        /// </value>
        public string Tls { get; set; }

        /// <summary>
        ///     Gets or sets the vpnip.
        /// </summary>
        /// <value>
        ///     The vpnip.
        /// </value>
        public string Vpnip { get; set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="FrmMain" /> class.
        /// </summary>
        public FrmMain()
        {
            // Must run first: it creates the named XAML controls that the handlers below and
            // Window_Loaded use.
            InitializeComponent();

            // Makes this window a recipient of StateChangedMessage, the message type AppendStatus
            // sends for every status line.
            Messenger.Default.Register<StateChangedMessage>(this, OnStateChanged);
            // Reports unhandled WPF exceptions to Exceptionless. The many catch blocks in this
            // class submit handled exceptions to the same client themselves.
            ExceptionlessWpfExtensions.Register(ExceptionlessClient.Default, true);
            GetData.RunWorkerAsync();
            // The dialer's events are raised on the UI dispatcher because DialConnection sets its
            // SynchronizingObject. This lets the handlers update controls directly.
            Dialer.DialCompleted += _Dialer_DialCompleted;
            Dialer.StateChanged += _Dialer_StateChanged;
            Forms.Control.CheckForIllegalCrossThreadCalls = false;
            // Restores the window hidden by Window_Closing, which keeps the process alive in the
            // tray instead of closing.
            Ni.DoubleClick += delegate
            {
                Visibility = Visibility.Visible;
            };
            // Each polling timer gets one handler. The timers do nothing until the connection
            // paths call Start.
            OpenVpnBytes.Tick += OpenVPNBytes_Tick;
            RasBytes.Tick += RasBytes_Tick;
            VpnKillSearch.Tick += vpnKillSearch_Tick;
            OpenVpnLogs.Tick += OpenVPNLogs_Tick;
            OpenConnectLogs.Tick += OpenConnectLogsTick;
            Connection.Tick += Connection_Tick;
            GetData.DoWork += GetData_DoWork;
            GetData.RunWorkerCompleted += GetData_RunWorkerCompleted;
            // One-second intervals for the byte and log polls. The OpenVPN status file is also
            // written every second because its command line passes "--status data\status.dat 1".
            RasBytes.Interval = TimeSpan.FromSeconds(1);
            OpenVpnBytes.Interval = TimeSpan.FromSeconds(1);
            OpenVpnLogs.Interval = TimeSpan.FromSeconds(1);
            OpenConnectLogs.Interval = TimeSpan.FromSeconds(1);
            // A five-second spacing between checks that the VPN address is still present.
            VpnKillSearch.Interval = TimeSpan.FromSeconds(5);
            NewsTracker.Interval = TimeSpan.FromSeconds(5);
        }

        public void GetData_DoWork(object sender, DoWorkEventArgs e)
        {
        }

        /// <summary>
        ///     Handles the Tick event of the OpenConnectLogs control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        public void OpenConnectLogsTick(object sender, EventArgs e)
        {
            try
            {
                // Reads at most one line per tick, so a burst of OpenConnect output is consumed
                // one line per second. A null result from the end of the stream, and blank lines,
                // are skipped.
                string output = ConfigOpenConnect.VpnProcess.StandardOutput.ReadLine()?.Trim();
                if (string.IsNullOrEmpty(output)) return;
                if (output.Contains("Contacting"))
                {
                    // The branches below are tested in order and the first matching text wins.
                    // Both credential prompts produce the same status line.
                    AppendStatus("Contacting " + SelectedServer.Name + "\n");
                }
                else if (output.Contains("Password:"))
                {
                    AppendStatus("User credentials entered.\n");
                }
                else if (output.Contains("Username:"))
                {
                    AppendStatus("User credentials entered.\n");
                }
                else if (output.Contains("accept? [y/n]"))
                {
                    AppendStatus("User accepted banner\n");
                }
                else if (output.Contains("notice:"))
                {
                    // Keeps only the text between the first and second colon. For example,
                    // "notice: tunnel up: ok" becomes " tunnel up".
                    AppendStatus(output.Split(':')[1] + "\n");
                }
                else if (output.Contains("state: Connected"))
                {
                    // For a line such as "state: Connected" this appends " Connected" before
                    // switching the UI to the connected state.
                    AppendStatus(output.Split(':')[1] + "\n");
                    OnConnected();
                    // The byte counters are read once at connect time. This path has no recurring
                    // byte timer, so the labels keep these values.
                    ConfigOpenConnect.Bytes(out double sent, out double received);
                    LblSendData.Content = HelperMethods.BytesToMegabyte(sent);
                    LblReceivedData.Content = HelperMethods.BytesToMegabyte(received);
                    // Polling ends here. Later OpenConnect output is not read by this timer.
                    OpenConnectLogs.Stop();
                    OpenConnectLogs.IsEnabled = false;
                }
            }
            catch (NullReferenceException ex)
            {
                // A null reference here, for example with no OpenConnect process or no selected
                // server, stops polling and resets the UI. Without this, the timer would throw on
                // every tick.
                OpenConnectLogs.Stop();
                OpenConnectLogs.IsEnabled = false;
                OnDisconnected();
                ex.ToExceptionless().Submit();
            }
        }

        #region "Events"

        private void _Dialer_DialCompleted(object sender, DialCompletedEventArgs e)
        {
            // The checks run in a fixed order: cancelled, timed out, error, connected. A cancelled
            // dial is therefore reported as cancelled even if an error is also set.
            if (e.Cancelled)
            {
                AppendStatus("Cancelled! \r\n");
                OnDefault();
            }
            else if (e.TimedOut)
            {
                OnDefault();
                AppendStatus("Connection attempt timed out! \r\n");
            }
            else if (e.Error != null)
            {
                AppendStatus(e.Error.Message + " \r\n");
                // Any error whose text contains "denied" is reported as an authentication failure
                // and clears ConnectedYes. Other errors only reset the UI after showing their
                // message.
                if (e.Error.ToString().Contains("denied"))
                {
                    ConnectedYes = false;
                    OnDefault();
                    AppendStatus("Auth Failed! \r\n");
                }
                else
                {
                    OnDefault();
                }
            }
            else if (e.Connected)
            {
                // Byte polling starts only after a successful dial. RasBytes_Tick reads the active
                // connection named EntryName.
                RasBytes.Start();
                OnConnected();
            }
            else if (!e.Connected)
            {
                OnDefault();
            }
        }

        private static void _Dialer_StateChanged(object sender, StateChangedEventArgs e)
        {
            // Joins the RAS state enum name with a line break. For example, a connected state
            // appends "Connected\r\n".
            AppendStatus(string.Join(string.Empty, e.State, "\r\n"));
        }

        private void BtnConnect_Click(object sender, RoutedEventArgs e)
        {
            // The same entry point as the tray menu's first item. It either connects or offers to
            // disconnect, depending on the status label.
            EstablishConnection();
        }

        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from the login request is only submitted. The user sees feedback
                // only through the reply messages Login shows itself.
                Login(TxtUserName.Text, TxtPassword.Password);
            }
            catch (Exception ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        private void SortFavouriteServers()
        {
            LstServers.ItemsSource = null;
            CmbProtocol.SelectedIndex = 1;
            var selectedProtocol = CmbProtocol.SelectedIndex;
            switch (selectedProtocol)
            {
                case 1:
                    var listPptp = _lstservers.Where(a => a.IsFavorite && a.Protocol == 1).ToList();
                    LstServers.ItemsSource = listPptp.Count > 0 ? listPptp : null;

                    break;
                case 2:

                    var listL2Tp = _lstservers.Where(a => a.IsFavorite && a.Protocol == 2).ToList();
                    LstServers.ItemsSource = listL2Tp.Count > 0 ? listL2Tp : null;

                    break;
                case 3:

                    var listIkev2 = _lstservers.Where(a => a.IsFavorite && a.Protocol == 3).ToList();
                    LstServers.ItemsSource = listIkev2.Count > 0 ? listIkev2 : null;

                    break;
                case 4:

                    var listTcp = _lstservers.Where(a => a.IsFavorite && a.Protocol == 4).ToList();
                    LstServers.ItemsSource = listTcp.Count > 0 ? listTcp : null;

                    break;
                case 5:

                    var listUdp = _lstservers.Where(a => a.IsFavorite && a.Protocol == 5).ToList();
                    LstServers.ItemsSource = listUdp.Count > 0 ? listUdp : null;

                    break;
                case 6:

                    var listOpenConnect = _lstservers
                        .Where(a => a.IsFavorite && a.Protocol == 6)
                        .ToList();

                    LstServers.ItemsSource = listOpenConnect.Count > 0 ? listOpenConnect : null;
                    break;
            }
        }

        private void CheckBoxChangedSave(object sender, RoutedEventArgs e)
        {
            // Rewrites data\acc.tmp when the remember-me box changes. The password line is
            // included only while the box is checked.
            SavePassword(TxtUserName.Text, TxtPassword.Password);
        }

        private void cmb_Protocol_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo can raise SelectionChanged during InitializeComponent, before the window
            // has loaded. Filtering is skipped until the window has loaded.
            if (!IsLoaded) return;
            // Indexes 1–6 match the codes GetProtocol assigns from the server JSON. Index 0 is the
            // unselected state, and index 7 shows the separately fetched favourites. A filter with
            // no matches binds null rather than an empty list.
            int selectedProtocol = CmbProtocol.SelectedIndex;
            switch (selectedProtocol)
            {
                case 1:

                    var listPptp = _lstservers.Where(a => a.Protocol == 1).ToList();
                    LstServers.ItemsSource = listPptp.Count > 0 ? listPptp : null;

                    break;
                case 2:

                    var listL2Tp = _lstservers.Where(a => a.Protocol == 2).ToList();
                    LstServers.ItemsSource = listL2Tp.Count > 0 ? listL2Tp : null;

                    break;
                case 3:

                    var listIkev2 = _lstservers.Where(a => a.Protocol == 3).ToList();
                    LstServers.ItemsSource = listIkev2.Count > 0 ? listIkev2 : null;

                    break;
                case 4:

                    var listTcp = _lstservers.Where(a => a.Protocol == 4).ToList();
                    LstServers.ItemsSource = listTcp.Count > 0 ? listTcp : null;

                    break;
                case 5:

                    var listUdp = _lstservers.Where(a => a.Protocol == 5).ToList();
                    LstServers.ItemsSource = listUdp.Count > 0 ? listUdp : null;

                    break;
                case 6:

                    var listOpenConnect = _lstservers
                        .Where(a => a.Protocol == 6)
                        .ToList();

                    LstServers.ItemsSource = listOpenConnect.Count > 0 ? listOpenConnect : null;
                    break;
                case 7:
                    LstServers.Items.Refresh();
                    // Binds the favourites list as it stands. It holds data only after
                    // GetFavouriteServers has run.
                    LstServers.ItemsSource = _lstFavouriteservers;
                    break;
            }

            // Re-reads the bound items so that in-place changes, such as a toggled favourite
            // image, are redrawn.
            LstServers.Items.Refresh();
        }

        /// <summary>
        ///     Handles the Tick event of the Connection control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void Connection_Tick(object sender, EventArgs e)
        {
            // Acts only when the status label shows the reconnecting message, which OnReconnecting
            // sets. RAS protocols redial the existing entry, and OpenConnect calls Connect again.
            if (LblStatus.Content.ToString() == Resources.ReconnectingMessage)
                switch (CmbProtocol.SelectedIndex)
                {
                    case 1:
                    case 2:
                    case 3:
                        DialConnection();
                        break;
                    case 4:
                    case 5:
                        // The OpenVPN path does not relaunch openvpn. It resumes reading the log,
                        // and only if ConfigOpenVpn has built an argument string. It then stops
                        // this timer, so later reconnect checks need OnConnected to start it
                        // again.
                        if (_server != null)
                        {
                            OpenVpnLogs.IsEnabled = true;
                            OpenVpnLogs.Start();
                            Connection.IsEnabled = false;
                            Connection.Stop();
                        }

                        break;
                    case 6:
                        ConfigOpenConnect.Connect();
                        break;
                }

            // Loss of every network interface resets the UI to disconnected, whatever protocol is
            // in use.
            if (!NetworkInterface.GetIsNetworkAvailable()) OnDisconnected();
        }

        private void Country_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the box also clears the list, but the switch below runs anyway.
            // SearchCountry with an empty string matches every name, because IndexOf("") returns
            // 0, so the full protocol list is rebound. Indexes 0 and 7 have no case, so the list
            // stays as it was.
            if (TxtSearchCountry.Text.Length == 0) LstServers.ItemsSource = null;
            var selectedProtocol = CmbProtocol.SelectedIndex;
            switch (selectedProtocol)
            {
                case 1:

                    var listPptp = _lstservers.Where(a => a.Protocol == 1).ToList();

                    listPptp = SearchCountry(listPptp);

                    LstServers.ItemsSource = listPptp.Count > 0 ? listPptp : null;

                    break;
                case 2:
                    LstServers.ItemsSource = null;
                    var listL2Tp = _lstservers.Where(a => a.Protocol == 2).ToList();

                    listL2Tp = SearchCountry(listL2Tp);

                    LstServers.ItemsSource = listL2Tp.Count > 0 ? listL2Tp : null;

                    break;
                case 3:
                    LstServers.ItemsSource = null;
                    var listIkev2 = _lstservers.Where(a => a.Protocol == 3).ToList();

                    listIkev2 = SearchCountry(listIkev2);

                    LstServers.ItemsSource = listIkev2.Count > 0 ? listIkev2 : null;

                    break;
                case 4:
                    LstServers.ItemsSource = null;
                    var listTcp = _lstservers.Where(a => a.Protocol == 4).ToList();

                    listTcp = SearchCountry(listTcp);

                    LstServers.ItemsSource = listTcp.Count > 0 ? listTcp : null;

                    break;
                case 5:
                    LstServers.ItemsSource = null;
                    var listUdp = _lstservers.Where(a => a.Protocol == 5).ToList();

                    listUdp = SearchCountry(listUdp);

                    LstServers.ItemsSource = listUdp.Count > 0 ? listUdp : null;

                    break;
                case 6:

                    LstServers.ItemsSource = null;
                    var listOpenConnect = _lstservers
                        .Where(a => a.Protocol == 6)
                        .ToList();

                    listOpenConnect = SearchCountry(listOpenConnect);

                    LstServers.ItemsSource = listOpenConnect.Count > 0 ? listOpenConnect : null;

                    break;
            }
        }

        /// <summary>
        ///     Handles the Click event of the btnFav control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void BtnFav_Click(object sender, RoutedEventArgs e)
        {
            // The button sits inside a list row, so its DataContext is that row's Servers item. A
            // row from the favourites list supplies a favourites object rather than one from
            // _lstservers.
            var server = ((Button)sender).DataContext as Servers;

            try
            {
                // Sends the toggle to the service by server id. The local state is flipped
                // afterwards without waiting for the reply's outcome.
                if (server != null) HelperMethods.PostFavourite(server.Id.ToString());
                UpdateFavouriteServers(server);

                // The service reply is read from StaticModels.LstFavourite. An empty list ends
                // here silently, and an Error value above zero shows the reply's Message.
                if (StaticModels.LstFavourite.Count <= 0) return;

                if (StaticModels.LstFavourite?[0].Error > 0)
                    MessageBox.Show(StaticModels.LstFavourite[0].Message, Resources.AppName);
            }
            catch (Exception ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        /// <summary>
        ///     Updates the favourite servers.
        /// </summary>
        /// <param name="server">The item.</param>
        private void UpdateFavouriteServers(Servers server)
        {
            try
            {
                if (server != null)
                {
                    // The server is looked up by Id in _lstservers, so a click on a
                    // favourites-list row updates the master copy. An id that is not in the master
                    // list changes nothing.
                    var listPptp = _lstservers.FirstOrDefault(d => d.Id == server.Id);
                    if (listPptp == null) return;
                    // The server's own state decides the new one.
                    _isfav = listPptp.IsFavorite;
                    // Flips both the flag and the icon path together. For example, a favourite
                    // server gets the "notfavourite.png" icon and IsFavorite false.
                    if (_isfav)
                    {
                        listPptp.FavoriteImage = RootPath + @"Assets\Location\notfavourite.png";
                        listPptp.IsFavorite = false;
                    }
                    else
                    {
                        listPptp.FavoriteImage = RootPath + @"Assets\Location\favourite.png";
                        listPptp.IsFavorite = true;
                    }
                }
                // Runs even when server is null. It redraws the rows so the swapped icon path is
                // shown.
                LstServers.Items.Refresh();
            }
            catch (Exception ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        /// <summary>
        ///     Checks the is favorite.
        /// </summary>
        /// <param name="istrue">if set to <c>true</c> [istrue].</param>
        /// <returns></returns>
        private static string CheckIsFavorite(string istrue)
        {
            // A null input gives the not-favourite icon. Otherwise Convert.ToBoolean accepts
            // "True" or "False" in any letter case, so "true" gives favourite.png. Any other text
            // throws FormatException, which the calling fetch method catches.
            var notCurFavourite = RootPath + @"Assets\Location\notfavourite.png";
            if (istrue == null) return notCurFavourite;
            return Convert.ToBoolean(istrue) ? RootPath + @"Assets\Location\favourite.png" : notCurFavourite;
        }

        /// <summary>
        ///     Logouts this instance.
        /// </summary>
        private void Logout()
        {
            // Nothing happens unless the user confirms. Choosing No returns before any setting or
            // panel changes.
            if (MessageBox.Show(Resources.LogoutConfirmation, Resources.AppName, MessageBoxButton.YesNo) ==
                MessageBoxResult.Yes)
            {
                // Logs out on the service, then tears down the RAS and OpenVPN connections on a
                // separate thread so the message loop is not held up by the hang-up.
                HelperMethods.Logout();
                var thread = new Thread(DisconnectConnections);
                thread.Start();
                // The token and the login flag are each cleared and saved. On the next start,
                // Window_Loaded sees IsLogin false and shows the login panel.
                Settings.Default.Token = null;
                Settings.Default.Save();
                Settings.Default.IsLogin = false;
                Settings.Default.Save();
                LoginPanel.Visibility = Visibility.Visible;
                HomePanel.Visibility = Visibility.Collapsed;
                ProfilePanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                return;
            }

            // The logout reply is read from StaticModels.ObjLogout. An empty list ends silently,
            // and an Error value above zero shows its Message.
            if (StaticModels.ObjLogout.Count <= 0) return;

            if (StaticModels.ObjLogout?[0].Error > 0)
                MessageBox.Show(StaticModels.ObjLogout[0].Message, Resources.AppName);
        }

        public void Savemehtod()
        {
            // Builds a path from the roaming application-data folder plus the CompanyName field of
            // the entry assembly's version info. It deletes the file at that path if one exists.
            var v = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
            var fileName = Path.Combine
            (
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                v.CompanyName
            );
            if (!File.Exists(fileName))
                return;
            try
            {
                File.Delete(fileName);
            }
            catch (ConfigurationErrorsException ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        /// <summary>
        ///     Searches the country.
        /// </summary>
        /// <param name="lst">The LST.</param>
        /// <returns></returns>
        private List<Servers> SearchCountry(IEnumerable<Servers> lst)
        {
            // A case-insensitive substring match on the server Name, not on the Country field. For
            // example, "ger" matches "Germany 2". The identity Select has no effect on the result.
            return lst.Select(sublist => sublist)
                .Where(item =>
                    item.Name.IndexOf(TxtSearchCountry.Text, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        /// <summary>
        ///     Handles the RunWorkerCompleted event of the GetData control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs" /> instance containing the event data.</param>
        private void GetData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            // The tray menu is built only after the background worker finishes, so the menu is
            // absent until then.
            CreateContextMenu();

            // The OpenVPN path needs openvpn.exe under Resources. If it is missing, the user is
            // told and the process ends at once, whatever protocol would be used.
            var dependencyFilesController = File.Exists(RootPath + @"Resources\openvpn.exe");

            if (dependencyFilesController) return;

            MessageBox.Show("Dependency FileSystems are missing!", Resources.AppName);

            Environment.Exit(0);
        }

        /// <summary>
        ///     Logouts the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RequestNavigateEventArgs" /> instance containing the event data.</param>
        private void lnk_Logout_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Logout();
        }

        /// <summary>
        ///     Called when [state changed].
        /// </summary>
        /// <param name="message">The message.</param>
        private static void OnStateChanged(StateChangedMessage message)
        {
            if (string.IsNullOrEmpty(message.Message))
            {
            }
        }

        /// <summary>
        ///     Handles the Tick event of the OpenVPNBytes control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OpenVPNBytes_Tick(object sender, EventArgs e)
        {
            try
            {
                // FileShare.ReadWrite lets this read succeed while openvpn keeps status.dat open
                // for writing. If the file does not exist yet, the IOException below is caught.
                using (var statistics = new FileStream(RootPath + @"data\status.dat",
                    FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var streamReader = new StreamReader(statistics);

                    ReadData = streamReader.ReadToEnd();

                    // Status lines look like "TCP/UDP read bytes,12345". Splitting on the comma
                    // and taking index 1 gives "12345", and Trim removes the carriage return left
                    // by splitting on '\n'.
                    foreach (var stream in ReadData.Split('\n'))
                        if (stream.Contains("TCP/UDP read bytes"))
                        {
                            var rcvb = stream.Split(',')[1].Replace("/r", string.Empty).Trim();
                            // Parsed with the invariant culture, so "12345" becomes 12345.0 on any
                            // system locale. A line without a comma would throw
                            // IndexOutOfRangeException, which this catch does not handle.
                            ReceivedBytes = Convert.ToDouble(rcvb, CultureInfo.InvariantCulture);
                        }
                        else if (stream.Contains("TCP/UDP write bytes"))
                        {
                            var sdb = stream.Split(',')[1].Replace("/r", string.Empty).Trim();
                            SentBytes = Convert.ToDouble(sdb, CultureInfo.InvariantCulture);
                        }
                }
            }
            catch (IOException ex)
            {
                // Only IO failures are swallowed. The labels below are still refreshed from the
                // last totals read.
                ex.ToExceptionless().Submit();
            }

            // Totals are shown through BytesToMegabyte on every tick, even when the file read
            // failed.
            LblSendData.Content = HelperMethods.BytesToMegabyte(SentBytes);
            LblReceivedData.Content = HelperMethods.BytesToMegabyte(ReceivedBytes);
        }

        /// <summary>
        ///     Handles the Tick event of the OpenVPNLogs control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OpenVPNLogs_Tick(object sender, EventArgs e)
        {
            try
            {
                // The buffer holds up to 10001 log lines. The file is reopened from the start on
                // every tick, so each tick rescans the whole log.
                var strRow = new string[10001];
                // With no arguments, FileClose closes every file opened through the Visual Basic
                // FileSystem API. This frees file number 1 even if the previous tick failed before
                // its own close.
                FileSystem.FileClose();
                var fileName = RootPath + @"data\logfile.tmp";
                var row = 0;
                // Becomes "1" after a TAP adapter error. Every later row in the same scan is then
                // overwritten with "TAP Errors" and matches nothing, so OnTapError runs at most
                // once per scan.
                var strTerr = "0";
                var eRows = 0;

                // Opens the log as file number 1 for sequential reading. The EOF and LineInput
                // calls below refer to that same number.
                FileSystem.FileOpen(1, fileName, OpenMode.Input, OpenAccess.Read, OpenShare.LockRead);
                while (!FileSystem.EOF(1))
                {
                    strRow[row] = FileSystem.LineInput(1);
                    row = row + 1;

                    // eRows trails row by one after each read, so this inner loop examines only
                    // the line just read. The branches are tested in order and the first match
                    // wins.
                    if (eRows != row)
                        for (var index = eRows; index <= row - 1; index++)
                            if (strTerr == "1")
                            {
                                strRow[index] = "TAP Errors";
                            }
                            else if (strRow[index].Contains("There are no TAP-Win32 adapters on this system."))
                            {
                                strTerr = OnTapError();
                            }
                            else if (strRow[index].Contains("SYSTEM ROUTING TABLE"))
                            {
                                strTerr = OnTapError();
                            }
                            else if (Strings.InStrRev(strRow[index], "OpenVPN 2.3.6", -1, CompareMethod.Binary) > 0)
                            {
                                AppendStatus("Connecting to network " + CmbProtocol.SelectedValue + " \r\n");
                            }
                            else if (Strings.InStrRev(strRow[index], "LZO compression initialized", -1, CompareMethod.Binary) > 0)
                            {
                                AppendStatus("LZO compression initialized \r\n");
                            }
                            else if (Strings.InStrRev(strRow[index], "Attempting", -1, CompareMethod.Binary) > 0)
                            {
                                AppendStatus("Bypassing firewall and accessing web server.... \r\n");
                            }
                            else if (Strings.InStrRev(strRow[index], "VERIFY OK:", -1, CompareMethod.Binary) > 0)
                            {
                                AppendStatus("Verifying certification files \r\n");
                            }
                            else if (Strings.InStrRev(strRow[index], "Peer Connection Initiated with 0.0.0.0:0", -1, CompareMethod.Binary) >
                                     0)
                            {
                                AppendStatus("Initiating Server.... \r\n");
                            }
                            else if (Strings.InStrRev(strRow[index], "TAP-WIN32 device", -1, CompareMethod.Binary) > 0)
                            {
                                AppendStatus("Peer Connection Initiated with 0.0.0.0:0:1194 \r\n");
                            }
                            else if (Strings.InStrRev(strRow[index], "Successful ARP Flush on interface", -1, CompareMethod.Binary) >
                                     0)
                            {
                                AppendStatus("Please wait........ \r\n");
                            }
                            else if (Strings.InStrRev(strRow[index], "Initialization Sequence Completed", -1, CompareMethod.Binary) > 0)
                            {
                                // The completion line switches to the connected state only once.
                                // ConnectedYes becomes true in OnConnected, so later rescans of
                                // the same line do nothing. The network check keeps a stale log
                                // from reporting success while offline.
                                if (ConnectedYes == false && NetworkInterface.GetIsNetworkAvailable())
                                {
                                    AppendStatus("Initialization Sequence Completed \r\n");
                                    AppendStatus("Your Connected, Enjoy your browsing \r\n Thanks for Using ! \r\n");
                                    OpenVpnLogs.IsEnabled = false;
                                    OpenVpnLogs.Stop();
                                    Thread.Sleep(2);
                                    OnConnected();
                                    // From here the byte timer takes over, and log polling stops.
                                    OpenVpnBytes.Start();
                                }
                            }
                            else if (Strings.InStrRev(strRow[index], "AUTH_FAILED", -1, CompareMethod.Binary) > 0)
                            {
                                // On an authentication failure, openvpn is killed, both OpenVPN
                                // timers are stopped and disabled, and the UI returns to its
                                // default state.
                                AppendStatus("Authentication Failed \r\n Check your Account Details \r\n");
                                DisconnectOpenVpn();
                                OpenVpnLogs.IsEnabled = false;
                                OpenVpnLogs.Stop();
                                OpenVpnBytes.IsEnabled = false;
                                OpenVpnBytes.Stop();
                                OnDefault();
                            }
                            else if (Strings.InStrRev(strRow[index], "There are no TAP-Win32 adapters on this system", -1,
                                CompareMethod.Binary) > 0)
                            {
                                strTerr = OnTapError();
                            }
                            else if (Strings.InStrRev(strRow[index], "Inactivity timeout (--ping-restart), restarting", -1, CompareMethod.Binary) >
                                     0)
                            {
                                // The same teardown is used when openvpn reports a ping-restart
                                // inactivity timeout.
                                DisconnectOpenVpn();
                                AppendStatus(
                                    "====== Inactivity timeout ======  \r\n Unable to connect...\r\n Please Try to connect again \r\n \r\n ======= Try Again ====== ");
                                OpenVpnLogs.IsEnabled = false;
                                OpenVpnLogs.Stop();
                                OpenVpnBytes.IsEnabled = false;
                                OpenVpnBytes.Stop();
                                OnDefault();
                            }
                            else if (Strings.InStrRev(strRow[index], "Exiting", -1, CompareMethod.Binary) > 0)
                            {
                                // Any line containing "Exiting" ends the session. Lines matching
                                // an earlier branch are handled by that branch instead.
                                OpenVpnLogs.IsEnabled = false;
                                OpenVpnLogs.Stop();
                                OpenVpnBytes.IsEnabled = false;
                                OpenVpnBytes.Stop();
                                OnDefault();
                                AppendStatus("Unable to connect...\r\n Please Try to connect again \r\n");
                            }

                    eRows = row;
                }

                // Closes the log before the next tick. If an IOException skips this, the FileClose
                // at the top of the next tick releases the file.
                FileSystem.FileClose();
            }
            catch (IOException ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        /// <summary>
        ///     Handles the Tick event of the RasBytes control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void RasBytes_Tick(object sender, EventArgs e)
        {
            try
            {
                // Looks up the active RAS connection by entry name. When none is active, Cnn is
                // null, the statistics are skipped, and the last totals are kept.
                Cnn = RasConnection.GetActiveConnections().FirstOrDefault(item => item.EntryName == EntryName);
                var connStats = Cnn?.GetConnectionStatistics();

                if (connStats != null)
                {
                    ReceivedBytes = connStats.BytesReceived;
                    SentBytes = connStats.BytesTransmitted;
                }

                // While the label shows the not-connected status, the byte labels keep the "0"
                // that OnDefault wrote.
                if (LblStatus.Content.ToString() == ConnectionStatus.NotConnected) return;
                LblSendData.Content = HelperMethods.BytesToMegabyte(SentBytes);
                LblReceivedData.Content = HelperMethods.BytesToMegabyte(ReceivedBytes);
            }
            catch (RasException ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        /// <summary>
        ///     Vpns the kill search tick.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void vpnKillSearch_Tick(object sender, EventArgs e)
        {
            // Stops the timer first so the check runs once. CheckVpnip restarts it only when the
            // VPN address is still present.
            VpnKillSearch.Stop();
            CheckVpnip();
        }

        /// <summary>
        ///     Handles the Loaded event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The update check runs before anything else, including the initial disconnected
                // UI state.
                VersionDependency.CheckIsUpdateAvailable();
                // Puts the UI in its disconnected state. The status label then holds the
                // not-connected status that EstablishConnection tests before starting a new
                // connection.
                OnDefault();
                // Phone book change events are marshalled onto the UI dispatcher.
                PhoneBook.SynchronizingObject = new DispatcherSynchronizingObject(Application.Current.Dispatcher);
                PhoneBook.Open(RasPhoneBook.GetPhoneBookPath(RasPhoneBookType.AllUsers));

                // There are three start-up cases: not logged in shows login; a suspend date equal
                // to today's short date string logs out; otherwise the server list is fetched. The
                // comparison uses the current culture's short date format, so SuspendDate must be
                // stored in that same format.
                if (Settings.Default.IsLogin == false)
                {
                    LoginPanel.Visibility = Visibility.Visible;
                    MenuPanel.Visibility = Visibility.Collapsed;
                }
                else if (DateTime.Now.ToShortDateString() == Settings.Default.SuspendDate)
                {
                    HelperMethods.Logout();
                    LoginPanel.Visibility = Visibility.Visible;
                    ServersPanel.Visibility = Visibility.Collapsed;
                    MenuPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    GetServers();
                    ServersPanel.Visibility = Visibility.Visible;
                    LoginPanel.Visibility = Visibility.Collapsed;
                    MenuPanel.Visibility = Visibility.Collapsed;
                }

                if (File.Exists(RootPath + @"data\acc.tmp"))
                {
                    var l = File.ReadAllLines(RootPath + @"data\acc.tmp");

                    if (l.Length != 0)
                        try
                        {
                            if (Settings.Default.RememberMe == true)
                            {
                                ChkSave.IsChecked = true;
                                TxtUserName.Text = l[0];
                                TxtPassword.Password = l[1];
                            }
                            else
                            {
                                Settings.Default.RememberMe = false;
                                ChkSave.IsChecked = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            ex.ToExceptionless().Submit();
                        }
                }

                // Reports start-up together with the machine's active local address from
                // HelperMethods.GetActiveIp.
                AppendStatus("DalriRen initialized... \r\n Your Local IP: " + HelperMethods.GetActiveIp +
                             "\r\n");
            }
            catch (IOException ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        private void HomeSelectedServer_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the server list only when the selected server has a name.
            if (SelectedServer.Name == null) return;

            ServersPanel.Visibility = Visibility.Visible;
            HomePanel.Visibility = Visibility.Collapsed;
        }

        private void BtnCopy_OnClick(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(TxtCopy.Text);
        }

        /// <summary>
        /// Name of the menu button that opened the menu. Cross_Onclick uses it to decide which
        /// panel to restore when the menu is closed.
        /// </summary>
        public static string SelectedPanel;

        private void Menu_Onclick(object sender, RoutedEventArgs e)
        {
            // The sender's control name, such as "MenuHome", is stored so closing the menu can
            // reopen the panel it came from.
            SelectedPanel = ((Button)sender).Name;
            MenuPanel.Visibility = Visibility.Visible;
            AboutUsPanel.Visibility = Visibility.Collapsed;
            ProfilePanel.Visibility = Visibility.Collapsed;
            ServersPanel.Visibility = Visibility.Collapsed;
            SharePanel.Visibility = Visibility.Collapsed;
            UpgradePanel.Visibility = Visibility.Collapsed;
        }

        private void Item_Onclick(object sender, RoutedEventArgs e)
        {
            // Dispatches on the button's displayed text. Changing a caption in the XAML, for
            // example "About Us", silently disconnects that item, which then falls to the empty
            // default case.
            var buttonName = ((Button)sender).Content.ToString();
            switch (buttonName)
            {
                case "About Us":
                    AboutUsPanel.Visibility = Visibility.Visible;
                    MenuPanel.Visibility = Visibility.Collapsed;
                    ProfilePanel.Visibility = Visibility.Collapsed;
                    ServersPanel.Visibility = Visibility.Collapsed;
                    SharePanel.Visibility = Visibility.Collapsed;
                    UpgradePanel.Visibility = Visibility.Collapsed;
                    break;
                case "Account":
                    // The profile panel shows the name, email and package stored in settings at
                    // login. Without a login the login panel is shown instead.
                    if (Settings.Default.IsLogin)
                    {
                        ProfilePanel.Visibility = Visibility.Visible;
                        TxtblkProfileName.Text = Settings.Default.Username;
                        TxtblkProfileEmail.Text = Settings.Default.email;
                        txtblkPkgProfile.Text = Settings.Default.PackageTitle;
                    }
                    else
                    {
                        LoginPanel.Visibility = Visibility.Visible;
                    }

                    MenuPanel.Visibility = Visibility.Collapsed;
                    AboutUsPanel.Visibility = Visibility.Collapsed;
                    ServersPanel.Visibility = Visibility.Collapsed;
                    SharePanel.Visibility = Visibility.Collapsed;
                    UpgradePanel.Visibility = Visibility.Collapsed;
                    break;
                case "Locations":
                    ServersPanel.Visibility = Visibility.Visible;
                    MenuPanel.Visibility = Visibility.Collapsed;
                    AboutUsPanel.Visibility = Visibility.Collapsed;
                    ProfilePanel.Visibility = Visibility.Collapsed;
                    SharePanel.Visibility = Visibility.Collapsed;
                    UpgradePanel.Visibility = Visibility.Collapsed;
                    break;
                case "FAQs":
                    // Opens the FAQ page through the shell's default handler. The using block only
                    // disposes the returned Process handle, which may be null.
                    using (Process.Start("https://vpnservice.example/faq"))
                    {
                    }
                    break;
                case "Share":
                    SharePanel.Visibility = Visibility.Visible;
                    MenuPanel.Visibility = Visibility.Collapsed;
                    AboutUsPanel.Visibility = Visibility.Collapsed;
                    ProfilePanel.Visibility = Visibility.Collapsed;
                    ServersPanel.Visibility = Visibility.Collapsed;
                    UpgradePanel.Visibility = Visibility.Collapsed;
                    break;
                case "Upgrade":
                    UpgradePanel.Visibility = Visibility.Visible;
                    // GetPackages fetches and binds the package list, and on success also makes
                    // this panel visible itself.
                    GetPackages();
                    MenuPanel.Visibility = Visibility.Collapsed;
                    AboutUsPanel.Visibility = Visibility.Collapsed;
                    ProfilePanel.Visibility = Visibility.Collapsed;
                    ServersPanel.Visibility = Visibility.Collapsed;
                    SharePanel.Visibility = Visibility.Collapsed;
                    break;
                case "Exit":
                    // Leaves through Exit, which ends the process, rather than through window
                    // closing, which only hides to the tray.
                    Exit();
                    break;
                default:
                    break;
            }
        }

        private void Forget_OnClick(object sender, RoutedEventArgs e)
        {
            // Swaps the login panel for the password reset form.
            LoginPanel.Visibility = Visibility.Collapsed;
            ForgetPasswordPanel.Visibility = Visibility.Visible;
        }

        private void Forward_OnClick(object sender, RoutedEventArgs e)
        {
            // Returns to the menu from the About and Upgrade panels.
            MenuPanel.Visibility = Visibility.Visible;
            AboutUsPanel.Visibility = Visibility.Collapsed;
            UpgradePanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        ///     Registers the onclick.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void Register_Onclick(object sender, RoutedEventArgs e)
        {
            LoginPanel.Visibility = Visibility.Collapsed;
            RegisterPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        ///     Handles the Click event of the BtnReset control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The reset reply is read from StaticModels.ObjReset. An empty list ends silently.
                // Both an error reply and a success reply show the returned Message.
                HelperMethods.PostReset(TxtForgetPassword.Text);

                if (StaticModels.ObjReset.Count <= 0) return;

                if (StaticModels.ObjReset?[0].Error > 0)
                {
                    MessageBox.Show(StaticModels.ObjReset[0].Message, Resources.AppName);
                }
                else if (StaticModels.ObjReset != null)
                {
                    MessageBox.Show(StaticModels.ObjReset[0].Message, Resources.AppName);
                }
            }
            catch (Exception ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        /// <summary>
        ///     Windows the closing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CancelEventArgs" /> instance containing the event data.</param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing is cancelled and the window is only hidden. The tray icon then appears with
            // a five-second balloon tip, and the process keeps running.
            e.Cancel = true;
            Visibility = Visibility.Collapsed;
            Ni.Icon = new Drawing.Icon(RootPath + @"Assets/favicon.ico");
            Ni.Visible = true;
            Ni.ShowBalloonTip(5000, Resources.AppName, "I am Here", Forms.ToolTipIcon.Info);
        }


        /// <summary>
        ///     Logouts the on click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void Logout_OnClick(object sender, RoutedEventArgs e)
        {
            Logout();
        }

        /// <summary>
        ///     Handles the OnClick event of the btnBack control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void back_OnClick(object sender, RoutedEventArgs e)
        {
            LoginPanel.Visibility = Visibility.Visible;
            RegisterPanel.Visibility = Visibility.Collapsed;
            AboutUsPanel.Visibility = Visibility.Collapsed;
            ForgetPasswordPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        ///     Handles the Click event of the BtnRegister control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void BtnRegister_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each attempt sends its own request, so the reply shown is this attempt's.
                StaticModels.ObjRegister.Clear();
                // The current public location is looked up first, so its IP address can be sent
                // along with the name and email.
                HelperMethods.GetCurrentLocation();
                var currentIp = StaticModels.LocationInfo[0]?.IpAddress;

                HelperMethods.PostRegister(TxtFullName.Text, TxtEmail.Text, currentIp);

                // An Error value above zero shows the server's message and stays on the form.
                // Otherwise the reply message and the registration notice are shown, and the login
                // panel returns.
                if (StaticModels.ObjRegister?[0].Error > 0)
                {
                    MessageBox.Show(StaticModels.ObjRegister[0].Message, Resources.AppName);
                }
                else
                {
                    if (StaticModels.ObjRegister != null)
                        MessageBox.Show(StaticModels.ObjRegister[0].Message, Resources.AppName);

                    MessageBox.Show(Resources.RegisterMessage, Resources.AppName);
                    LoginPanel.Visibility = Visibility.Visible;
                    RegisterPanel.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        /// <summary>
        ///     Handles the MouseLeftButtonDown event of the Window control.
        /// </summary>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            try
            {
                // DragMove lets the window be dragged by a left press anywhere on it. DragMove
                // throws InvalidOperationException when the primary button is no longer down,
                // which the catch absorbs.
                base.OnMouseLeftButtonDown(e);
                DragMove();
            }
            catch (Exception ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        private void BtnFacebook_OnClick(object sender, RoutedEventArgs e)
        {
            // Opens the service's public profile page in the default browser and disposes the
            // returned process handle.
            using (Process.Start("https://www.facebook.com/examplevpn/"))
            {
            }
        }

        private void BtnTwitter_OnClick(object sender, RoutedEventArgs e)
        {
            using (Process.Start("https://twitter.com/examplevpn"))
            {
            }
        }

        private void BtnInstagram_OnClick(object sender, RoutedEventArgs e)
        {
            using (Process.Start("https://www.instagram.com/examplevpn/"))
            {
            }
        }

        /// <summary>
        ///     Handles the RequestNavigate event of the lnk_SignUp control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RequestNavigateEventArgs" /> instance containing the event data.</param>
        private void lnk_SignUp_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
        }

        /// <summary>
        ///     Handles the MouseDoubleClickEvent event of the LstServers control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        private void LstServersSelected(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only the first selected row is used. An empty selection returns before any state
                // changes.
                if (LstServers.SelectedItems.Count <= 0) return;
                var selectedItem = LstServers.SelectedItems[0] as Servers;

                // The protocol is captured before the null check, so even a rejected selection
                // updates _proto.
                _proto = CmbProtocol.SelectedIndex;

                if (ListSelectedServer.Count > 0) ListSelectedServer.Clear();

                if (selectedItem == null) return;

                // Index 0 means no protocol has been chosen. The selection is refused, and
                // SelectedServer keeps its earlier value.
                if (_proto == 0)
                {
                    MessageBox.Show("Please select your Protocol!", Resources.AppName);
                    return;
                }

                SelectedServer = selectedItem;

                HomePanel.Visibility = Visibility.Visible;
                ServersPanel.Visibility = Visibility.Collapsed;

                // Shows the master copy from _lstservers whose Id matches. A row picked from the
                // favourites list is therefore displayed from the full server list.
                LstSelectedServer.ItemsSource = _lstservers
                    .Where(item => item.Id == selectedItem.Id)
                    .ToList();
            }
            catch (Exception ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        /// <summary>
        ///     Termses the condition.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RequestNavigateEventArgs" /> instance containing the event data.</param>
        private void lnk_TermsCondition_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the terms page in the default browser and disposes the returned process
            // handle.
            using (Process.Start("https://vpnservice.example/terms-of-service"))
            {
            }
        }

        private void BtnLocation_OnClick(object sender, RoutedEventArgs e)
        {
            // Shows the server list and hides the profile, about and home panels.
            ServersPanel.Visibility = Visibility.Visible;
            ProfilePanel.Visibility = Visibility.Collapsed;
            AboutUsPanel.Visibility = Visibility.Collapsed;
            HomePanel.Visibility = Visibility.Collapsed;
        }

        private void Cross_Onclick(object sender, RoutedEventArgs e)
        {
            // Reopens the panel that was active when the menu opened. An unknown or null
            // SelectedPanel only closes the menu.
            switch (SelectedPanel)
            {
                case "MenuHome":
                    HomePanel.Visibility = Visibility.Visible;
                    break;
                case "MenuProfile":
                    ProfilePanel.Visibility = Visibility.Visible;
                    break;
                case "MenuServers":
                    ServersPanel.Visibility = Visibility.Visible;
                    break;
                case "MenuShare":
                    SharePanel.Visibility = Visibility.Visible;
                    break;
                case "MenuAboutUs":
                    AboutUsPanel.Visibility = Visibility.Visible;
                    break;
            }

            MenuPanel.Visibility = Visibility.Collapsed;
        }

        private void Upgrade_Click(object sender, RoutedEventArgs e)
        {
            using (Process.Start("https://vpnservice.example/buy-vpn"))
            {
            }
        }

        private void BtnHelp_OnClick(object sender, RoutedEventArgs e)
        {
            using (Process.Start("https://vpnservice.example/faq"))
            {
            }
        }


        private void FavLocation_OnClick(object sender, RoutedEventArgs e)
        {
            // Fetches the favourites before the panel is shown. The list control binds them only
            // when the protocol combo is set to index 7.
            GetFavouriteServers();
            ServersPanel.Visibility = Visibility.Visible;
            ProfilePanel.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region "Methods"

        /// <summary>
        ///     Appends the status.
        /// </summary>
        /// <param name="value">The value.</param>
        public static void AppendStatus(string value)
        {
            // Every status line in this class goes through the messenger as a StateChangedMessage.
            // Because the method is static, static handlers such as _Dialer_StateChanged can
            // report status too.
            Messenger.Default.Send(new StateChangedMessage(value));
        }

        /// <summary>
        ///     Gets the flag icon path for the specified ISO code.
        /// </summary>
        /// <param name="iso">The iso.</param>
        /// <returns></returns>
        public static string IsIconExits(string iso)
        {
            // Prefers a local flag file named after the ISO code. Otherwise it builds a remote
            // flag address from the lowercase code, so "DE" ends in "de.png". A null code makes
            // ToLower throw, and the catch returns the local Unknown.png instead.
            var flagPath = AppDomain.CurrentDomain.BaseDirectory + @"data\flags\" + iso + ".png";
            try
            {
                return File.Exists(flagPath)
                    ? flagPath
                    : "https://www.vpnservice.example//flags//" + iso.ToLower(CultureInfo.CurrentCulture) + ".png";
            }
            catch (Exception)
            {
                return AppDomain.CurrentDomain.BaseDirectory + @"data\flags\Unknown.png";
            }
        }
        private static void IsLogFileExist()
        {
            try
            {
                // Makes sure the log file exists before the OpenVPN log timer opens it for
                // reading. Close releases the handle that File.Create returns, so the file is not
                // held open.
                if (File.Exists(RootPath + @"data\logfile.tmp")) return;
                File.Create(RootPath + @"data\logfile.tmp").Close();
            }
            catch (IOException ex)
            {
                ex.ToExceptionless().Submit();
            }
        }
        /// <summary>
        ///     Checks the vpnip.
        /// </summary>
        private void CheckVpnip()
        {
            // Starts from "not on". An empty Vpnip returns here with the flag false but without
            // the UI reset below.
            _isVpnOn = false;

            if (string.IsNullOrEmpty(Vpnip)) return;
            // Only local IPv4 addresses are compared. A match reports the address and restarts the
            // five-second check.
            foreach (var ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (ip.AddressFamily != AddressFamily.InterNetwork) continue;
                var localIp = ip.ToString();
                if (localIp != Vpnip) continue;
                _isVpnOn = true;
                AppendStatus("your local ip: " + localIp + "\r\n VPN Connection Good.\r\n");
                VpnKillSearch.Start();
            }

            // When no local address matches, RAS byte polling stops and the protocol, credential
            // and remember-me controls are re-enabled.
            if (_isVpnOn) return;
            RasBytes.IsEnabled = false;
            RasBytes.Stop();
            ConnectedYes = false;
            CmbProtocol.IsEnabled = true;
            TxtUserName.IsEnabled = true;
            TxtPassword.IsEnabled = true;
            ChkSave.IsEnabled = true;
        }

        /// <summary>
        ///     Configurations the open vpn.
        /// </summary>
        private void ConfigOpenVpn()
        {
            // TCP (index 4) uses ca1.ca and tcp.tls. Every other index here uses the UDP pair. The
            // host is taken from DefaultServer when one is set, otherwise from SelectedServer.
            if (CmbProtocol.SelectedIndex == 4)
            {
                Ca = @"ca1.ca";
                Tls = @"tcp.tls";
                IpServer = DefaultServer != null ? DefaultServer.Dns : SelectedServer.Dns;
            }
            else
            {
                Ca = @"ca2.ca";
                Tls = @"udp.tls";
                IpServer = DefaultServer != null ? DefaultServer.Dns : SelectedServer.Dns;
            }

            if (CmbProtocol.SelectedIndex == 4) Proto = @"tcp";
            else Proto = @"udp";

            try
            {
                using (new WebClient())
                {
                }
            }
            catch (WebException ex)
            {
                ex.ToExceptionless().Submit();
            }

            // Launching needs a non-empty server list. The remote port is taken from
            // SelectedServer, and local port 1194 is fixed.
            if (_lstservers.Count > 0)
            {
                RPort = SelectedServer.Port;
                LPort = "1194";
                // The host and port are checked before they are placed on the openvpn command
                // line. A failure resets the UI without starting anything.
                if (!IsValidEndpoint(IpServer, RPort))
                {
                    OnDefault();
                    return;
                }

                // The argument string names data\acc.tmp as the credential file. It also sets the
                // log file and status file that OpenVPNLogs_Tick and OpenVPNBytes_Tick read.
                // "--status … 1" refreshes that file every second, matching the timers.
                _server =
                    @"--client --dev tun --remote " + IpServer +
                    @" --proto udp --port " +
                    RPort + @" --lport " + LPort +
                    @" --comp-lzo --auth SHA256  --auth-user-pass data\acc.tmp" +
                    @" --tls-client --key-direction 1 --tls-cipher TLS-DHE-RSA-WITH-AES-256-GCM-SHA384:TLS-DHE-RSA-WITH-AES-256-CBC-SHA256:TLS-DHE-RSA-WITH-CAMELLIA-256-CBC-SHA:TLS-DHE-RSA-WITH-AES-256-CBC-SHA:TLS-RSA-WITH-CAMELLIA-256-CBC-SHA:TLS-RSA-WITH-AES-256-CBC-SHA" +
                    @" --ca data\" + Ca + @" --tls-auth data\" + Tls +
                    @" --cipher AES-256-CBC --keepalive 10 60 --log data\logfile.tmp --status data\status.dat 1 ";

                // The TCP case rebuilds the same string with "--proto tcp". Both branches then
                // launch openvpn the same way.
                if (CmbProtocol.SelectedIndex == 4)
                {
                    _server =
                        @"--client --dev tun --remote " + IpServer +
                        @" --proto tcp --port " +
                        RPort + @" --lport " + LPort +
                        @" --comp-lzo --auth SHA256  --auth-user-pass data\acc.tmp" +
                        @" --tls-client --key-direction 1 --tls-cipher TLS-DHE-RSA-WITH-AES-256-GCM-SHA384:TLS-DHE-RSA-WITH-AES-256-CBC-SHA256:TLS-DHE-RSA-WITH-CAMELLIA-256-CBC-SHA:TLS-DHE-RSA-WITH-AES-256-CBC-SHA:TLS-RSA-WITH-CAMELLIA-256-CBC-SHA:TLS-RSA-WITH-AES-256-CBC-SHA" +
                        @" --ca data\" + Ca + @" --tls-auth data\" + Tls +
                        @" --cipher AES-256-CBC --keepalive 10 60 --log data\logfile.tmp --status data\status.dat 1  ";

                    // Interaction.Shell starts openvpn with a hidden window and returns at once.
                    // Progress is visible only through the log and status files polled below.
                    Interaction.Shell(RootPath + @"Resources\openvpn " + _server, AppWinStyle.Hide);
                }
                else
                {
                    Interaction.Shell(RootPath + @"Resources\openvpn " + _server, AppWinStyle.Hide);
                }

                // Both timers start straight away. The log timer later stops itself and the byte
                // timer on terminal log lines.
                OpenVpnLogs.Start();
                OpenVpnBytes.Start();
            }
            else
            {
                OnDefault();
            }
        }

        /// <summary>
        ///     Checks that the host is a well-formed host name or IP address and the port is a valid port number.
        /// </summary>
        private static bool IsValidEndpoint(string host, string port)
        {
            // The host must be a well-formed DNS name or IP address. The port must be plain digits
            // from 1 to 65535, because NumberStyles.None rejects signs, spaces and separators. For
            // example, ("vpn1.example", "443") passes, while "0", "70000" and "443 x" fail.
            return !string.IsNullOrEmpty(host)
                   && Uri.CheckHostName(host) != UriHostNameType.Unknown
                   && int.TryParse(port, NumberStyles.None, CultureInfo.InvariantCulture, out int portNumber)
                   && portNumber > 0 && portNumber <= 65535;
        }

        /// <summary>
        ///     Creates the connection.
        /// </summary>
        [SecurityCritical]
        private void CreateConnection()
        {
            // Opens the all-users phone book, where DialConnection looks for the entry.
            PhoneBook.Open(RasPhoneBook.GetPhoneBookPath(RasPhoneBookType.AllUsers));
            try
            {
                // Any existing connection or entry named EntryName is hung up and removed first.
                // If that fails with a RasException, no new entry is created.
                if (DisconnectDial() == false) return;

                if (CmbProtocol.SelectedIndex == 1)
                {
                    AppendStatus("Create a PPTP VPN Connection \r\n");

                    try
                    {
                        if (DefaultServer != null)
                        {
                            // Picks the RAS device by its miniport name. FirstOrDefault yields
                            // null when that device is not installed.
                            var connectionPptp = RasEntry.CreateVpnEntry(EntryName,
                                DefaultServer.Dns,
                                RasVpnStrategy.PptpOnly, RasDevice.GetDevices()
                                     .FirstOrDefault(item => item.Name == "WAN Miniport (PPTP)")
                            );

                            PhoneBook.Entries.Add(connectionPptp);
                        }
                        else
                        {
                            var connectionPptp = RasEntry.CreateVpnEntry(EntryName,
                                SelectedServer.Dns,
                                RasVpnStrategy.PptpOnly, RasDevice.GetDevices()
                                    .FirstOrDefault(item => item.Name == "WAN Miniport (PPTP)")
                            );

                            PhoneBook.Entries.Add(connectionPptp);
                        }
                    }
                    catch (RasException ex)
                    {
                        ex.ToExceptionless().Submit();
                    }
                }
                else if (CmbProtocol.SelectedIndex == 2)
                {
                    AppendStatus("Create a L2TP VPN Connection \r\n");

                    try
                    {
                        if (DefaultServer != null)
                        {
                            var connectionL2Tp = RasEntry.CreateVpnEntry(EntryName,
                                DefaultServer.Dns,
                                RasVpnStrategy.L2TPOnly, RasDevice.GetDevices()
                                    .FirstOrDefault(item => item.Name == "WAN Miniport (L2TP)")
                            );
                            // L2TP uses a pre-shared key taken from the selected server's Ipsec
                            // value. The key is set after Add, on the entry now held by the phone
                            // book.
                            connectionL2Tp.Options.UsePreSharedKey = true;
                            PhoneBook.Entries.Add(connectionL2Tp);
                            connectionL2Tp.UpdateCredentials(RasPreSharedKey.Client, SelectedServer.Ipsec.Trim());
                            connectionL2Tp.UpdateCredentials(RasPreSharedKey.Client, SelectedServer.Ipsec.Trim());
                        }
                        else
                        {
                            var connectionL2Tp = RasEntry.CreateVpnEntry(EntryName,
                                SelectedServer.Dns,
                                RasVpnStrategy.L2TPOnly, RasDevice.GetDevices()
                                    .FirstOrDefault(item => item.Name == "WAN Miniport (L2TP)")
                            );
                            connectionL2Tp.Options.UsePreSharedKey = true;
                            PhoneBook.Entries.Add(connectionL2Tp);
                            connectionL2Tp.UpdateCredentials(RasPreSharedKey.Client, SelectedServer.Ipsec.Trim());
                            connectionL2Tp.UpdateCredentials(RasPreSharedKey.Client, SelectedServer.Ipsec.Trim());
                        }
                    }
                    catch (RasException ex)
                    {
                        ex.ToExceptionless().Submit();
                    }
                }
                else if (CmbProtocol.SelectedIndex == 3)
                {
                    AppendStatus("Create a Ikev2 VPN Connection \r\n");

                    try
                    {
                        if (DefaultServer != null)
                        {
                            var connectionIkev2 = RasEntry.CreateVpnEntry(EntryName,
                                DefaultServer.Dns,
                                RasVpnStrategy.IkeV2Only, RasDevice.GetDevices()
                                    .FirstOrDefault(item => item.Name == "WAN Miniport (IKEv2)")
                            );
                            // IKEv2 with a default server also uses a pre-shared key from
                            // SelectedServer.Ipsec, set after the entry is added.
                            connectionIkev2.Options.UsePreSharedKey = true;
                            PhoneBook.Entries.Add(connectionIkev2);
                            connectionIkev2.UpdateCredentials(RasPreSharedKey.Client, SelectedServer.Ipsec.Trim());
                            connectionIkev2.UpdateCredentials(RasPreSharedKey.Client, SelectedServer.Ipsec.Trim());
                        }
                        else
                        {
                            var connectionIkev2 = RasEntry.CreateVpnEntry(EntryName,
                                SelectedServer.Dns,
                                RasVpnStrategy.IkeV2Only, RasDevice.GetDevices()
                                    .FirstOrDefault(item => item.Name == "WAN Miniport (IKEv2)")
                            );

                            PhoneBook.Entries.Add(connectionIkev2);
                        }
                    }
                    catch (RasException ex)
                    {
                        ex.ToExceptionless().Submit();
                    }
                }
            }
            catch (RasException ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        /// <summary>
        ///     Creates the tray icon context menu.
        /// </summary>
        private void CreateContextMenu()
        {
            // Builds the tray menu with two items, whose captions come from resources: the first
            // connects or disconnects like the connect button, and the second exits.
            Ni.ContextMenuStrip = new Forms.ContextMenuStrip();
            Ni.ContextMenuStrip.Items.Add(Resources.Item1).Click += (s, e) => EstablishConnection();
            Ni.ContextMenuStrip.Items.Add(Resources.Item2).Click += (s, e) => Exit();
        }

        /// <summary>
        ///     Dials the connection.
        /// </summary>
        private void DialConnection()
        {
            try
            {
                // Dials the entry that CreateConnection added to the all-users phone book.
                Dialer.EntryName = EntryName;
                if (Dialer.EntryName == null) return;
                Dialer.PhoneBookPath = RasPhoneBook.GetPhoneBookPath(RasPhoneBookType.AllUsers);
                Dialer.SynchronizingObject = new DispatcherSynchronizingObject(Application.Current.Dispatcher);
                // The dial uses the trimmed user name and password from the login fields.
                Dialer.Credentials =
                    new NetworkCredential(TxtUserName.Text.Trim(), TxtPassword.Password.Trim());
                // Returns immediately. The outcome arrives in _Dialer_DialCompleted, and state
                // changes arrive in _Dialer_StateChanged, both on the UI thread.
                Dialer.DialAsync();
            }
            catch (RasDialException ex)
            {
                AppendStatus("\r\n" + ex.Message + "\r\n");
                ex.ToExceptionless().Submit();
            }
        }

        /// <summary>
        ///     Exits this instance.
        /// </summary>
        [SecurityCritical]
        private void Exit()
        {
            // Hides the window, logs out on the service, clears the saved token and login flag,
            // and starts the disconnect thread. Environment.Exit then ends the process without
            // raising Window_Closing.
            Hide();
            HelperMethods.Logout();
            Settings.Default.Token = null;
            Settings.Default.Save();
            Settings.Default.IsLogin = false;
            Settings.Default.Save();
            LoginPanel.Visibility = Visibility.Visible;
            HomePanel.Visibility = Visibility.Collapsed;
            ProfilePanel.Visibility = Visibility.Collapsed;
            var thread = new Thread(DisconnectConnections);
            thread.Start();
            Environment.Exit(0);
        }

        /// <summary>
        ///     Disconnects and close application.
        /// </summary>
        [SecurityCritical]
        private void DisconnectAndCloseApp()
        {
            try
            {
                Close();
                foreach (var process in Process.GetProcessesByName("DalriRen")) process.Kill();
                DisconnectConnections();
            }
            catch (InvalidOperationException ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        /// <summary>
        ///     Disconnects the connections.
        /// </summary>
        [SecurityCritical]
        private void DisconnectConnections()
        {
            // Tears down RAS first, then OpenVPN. Logout and Exit call this on a separate thread.
            DisconnectDial();
            DisconnectOpenVpn();
        }

        /// <summary>
        ///     Disconnects the dial.
        /// </summary>
        /// <returns></returns>
        [SecurityCritical]
        private bool DisconnectDial()
        {
            try
            {
                // Hangs up every active connection with this entry name and removes the entry. A
                // second lookup hangs up any connection still listed. Finally, an entry left in
                // the phone book without a connection is removed.
                foreach (var activeConnection in RasConnection.GetActiveConnections())
                {
                    if (activeConnection.EntryName != EntryName) continue;
                    {
                        activeConnection.HangUp();
                        PhoneBook.Entries.Remove(EntryName);
                    }
                }

                var connections = RasConnection.GetActiveConnections().FirstOrDefault(item => item.EntryName == EntryName);

                if (connections != null)
                {
                    connections.HangUp();
                    PhoneBook.Entries.Remove(EntryName);
                }

                var tempVpn =
                    PhoneBook.Entries.FirstOrDefault(e => e.Name.Equals(EntryName));

                tempVpn?.Remove();
            }
            catch (RasException ex)
            {
                ex.ToExceptionless().Submit();

                // A RasException is the only failure reported through the return value.
                // CreateConnection stops when it sees false.
                return false;
            }

            return true;
        }

        /// <summary>
        ///     Disconnects the open vpn.
        /// </summary>
        [SecurityCritical]
        public static void DisconnectOpenVpn()
        {
            try
            {
                // Kills processes by image name through taskkill, then kills any process named
                // openvpn that is still listed. This targets every openvpn process visible to the
                // user, not only the one started here.
                Interaction.Shell("cmd /ctaskkill /f /im openvpn.exe", AppWinStyle.Hide);
                // Killing a process that has already exited throws InvalidOperationException,
                // which the catch below absorbs.
                foreach (var process in Process.GetProcessesByName("openvpn")) process.Kill();
            }
            catch (InvalidOperationException ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        /// <summary>
        ///     Establishes the connection.
        /// </summary>
        private void EstablishConnection()
        {
            // The protocol index is re-read only when a server has been selected. Otherwise the
            // value captured earlier decides the branch.
            if (SelectedServer != null) _proto = CmbProtocol.SelectedIndex;

            try
            {
                if (string.IsNullOrEmpty(TxtUserName.Text.Trim()))
                {
                    MessageBox.Show("Username field is empty!", Resources.AppName);
                    return;
                }

                if (string.IsNullOrEmpty(TxtPassword.Password.Trim()))
                {
                    MessageBox.Show("Password field is empty!", Resources.AppName);
                    return;
                }

                // Writes data\acc.tmp before any connection starts. The OpenVPN command line names
                // that file for its credentials.
                SavePassword(TxtUserName.Text, TxtPassword.Password);
                switch (_proto)
                {
                    case 1:
                    case 2:
                    case 3:
                        // The status label acts as the connection state. Exactly "Not Connected"
                        // starts a connection, and any other text, such as connecting or
                        // connected, offers to disconnect.
                        switch (LblStatus.Content.ToString())
                        {
                            case "Not Connected":
                                AppendStatus("Checking the All Users PhoneBook.. \r\n");
                                // The entry is created, then dialled asynchronously, then the UI
                                // shows connecting. OnConnecting therefore runs before the dial
                                // result arrives.
                                CreateConnection();
                                DialConnection();
                                OnConnecting();
                                break;
                            default:
                                if (MessageBox.Show(Resources.CloseConfirmation, Resources.AppName,
                                        MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                    if (Dialer.IsBusy)
                                        try
                                        {
                                            Dialer.DialAsyncCancel();
                                        }
                                        catch (RasException ex)
                                        {
                                            ex.ToExceptionless().Submit();
                                        }
                                    else
                                    {
                                        DisconnectDial();
                                        RasBytes.IsEnabled = false;
                                        RasBytes.Stop();
                                        OnDisconnected();
                                    }

                                break;
                        }

                        break;
                    case 4:
                    case 5:
                        switch (LblStatus.Content.ToString())
                        {
                            case "Not Connected":
                                // The log file is created before any timer reads it. OnConnecting
                                // runs before ConfigOpenVpn, so a validation failure's OnDefault
                                // has the final say over the UI.
                                IsLogFileExist();
                                OnConnecting();
                                ConfigOpenVpn();
                                break;
                            default:
                                if (MessageBox.Show(Resources.CloseConfirmation, Resources.AppName,
                                        MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    // Kills openvpn, stops and disables both OpenVPN timers, and
                                    // recreates the log file if it is missing, before resetting
                                    // the UI.
                                    DisconnectOpenVpn();
                                    OpenVpnLogs.IsEnabled = false;
                                    OpenVpnLogs.Stop();
                                    IsLogFileExist();
                                    OpenVpnBytes.IsEnabled = false;
                                    OpenVpnBytes.Stop();
                                    OnDisconnected();
                                }

                                break;
                        }

                        break;
                    case 6:
                        switch (LblStatus.Content.ToString())
                        {
                            case "Not Connected":
                                // Any previous OpenConnect session must report a successful
                                // disconnect before a new one is configured. DefaultServer takes
                                // precedence over the selected server.
                                if (ConfigOpenConnect.Disconnect())
                                {
                                    if (DefaultServer != null)
                                    {
                                        ConfigOpenConnect.Config(DefaultServer.Dns, TxtUserName.Text, TxtPassword.Password);
                                        if (ConfigOpenConnect.Connect())
                                        {
                                            OpenConnectLogs.Start();
                                            OpenConnectLogs.IsEnabled = true;
                                            OnConnecting();
                                        }
                                    }
                                    else
                                    {
                                        ConfigOpenConnect.Config(SelectedServer.Dns, TxtUserName.Text, TxtPassword.Password);
                                        if (ConfigOpenConnect.Connect())
                                        {
                                            OpenConnectLogs.Start();
                                            OpenConnectLogs.IsEnabled = true;
                                            OnConnecting();
                                        }
                                        else
                                        {
                                            OnDisconnected();
                                        }
                                    }
                                }
                                else
                                {
                                    // If the earlier session could not be disconnected, polling
                                    // stops and the UI resets without attempting a connection.
                                    OpenConnectLogs.IsEnabled = false;
                                    OpenConnectLogs.Stop();
                                    OnDisconnected();
                                }

                                break;
                            default:
                                if (MessageBox.Show(Resources.CloseConfirmation, Resources.AppName,
                                        MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    // The disconnect result is ignored here. Polling stops and the
                                    // UI resets regardless.
                                    ConfigOpenConnect.Disconnect();
                                    OpenConnectLogs.IsEnabled = false;
                                    OpenConnectLogs.Stop();
                                    OnDisconnected();
                                }

                                break;
                        }

                        break;
                    default:
                        MessageBox.Show("Please select your Protocol!", Resources.AppName);
                        break;
                }
            }
            catch (NullReferenceException e)
            {
                // A null reference, for example with no server selected when a host is needed, is
                // shown to the user and reported.
                MessageBox.Show(e.Message, Resources.AppName);
                e.ToExceptionless().Submit();
            }
        }

        /// <summary>
        ///     Logins the specified username.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        private void Login(string username, string password)
        {
            try
            {
                // An empty user name or password returns silently, without writing any
                // credentials.
                if (string.IsNullOrEmpty(username)) return;
                if (string.IsNullOrEmpty(password)) return;
                SavePassword(username, password);
                // The login reply is read from StaticModels.LstAuth. An empty list returns
                // silently, and an Error value above zero shows its Message.
                HelperMethods.Login(username, password);
                if (StaticModels.LstAuth.Count <= 0) return;
                if (StaticModels.LstAuth?[0].Error > 0)
                {
                    MessageBox.Show(StaticModels.LstAuth[0].Message, Resources.AppName);
                }
                else
                {
                    // On success, servers are fetched before the login flag is saved. The public
                    // location is then looked up and stored.
                    GetServers();
                    Settings.Default.IsLogin = true;
                    Settings.Default.Save();
                    HelperMethods.GetCurrentLocation();

                    try
                    {
                        // Stored as "Country City Ip". A null part becomes empty text. An empty
                        // LocationInfo list throws, and the inner catch submits it without
                        // blocking the switch to the server panel.
                        Settings.Default.CurrentLocation = StaticModels.LocationInfo[0]?.Country + " " +
                                                           StaticModels.LocationInfo[0]?.City + " " +
                                                           StaticModels.LocationInfo[0]?.IpAddress;
                        Settings.Default.Save();
                    }
                    catch (Exception e)
                    {
                        e.ToExceptionless().Submit();
                    }

                    ServersPanel.Visibility = Visibility.Visible;
                    LoginPanel.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception e)
            {
                e.ToExceptionless().Submit();
            }
        }

        /// <summary>
        ///     Called when [tap error].
        /// </summary>
        private string OnTapError()
        {
            // The TAP adapter failure teardown: it reports the error, kills openvpn, resets the
            // UI, stops both OpenVPN timers and shows a message box. The "1" it returns puts
            // OpenVPNLogs_Tick into its error state for the rest of the scan.
            AppendStatus("There are no TAP-Win32 adapters on this system \r\n");
            DisconnectOpenVpn();
            OnDefault();
            OpenVpnLogs.IsEnabled = false;
            OpenVpnLogs.Stop();
            OpenVpnBytes.IsEnabled = false;
            OpenVpnBytes.Stop();
            MessageBox.Show("Missing Tab Driver", Resources.AppName);
            return "1";
        }

        /// <summary>
        ///     Saves the password.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        private void SavePassword(string username, string password)
        {
            try
            {
                // With an empty password nothing is written, and the remember-me setting is left
                // as it was.
                if (string.IsNullOrEmpty(password)) return;
                // The file format is the user name, a new line, and then the password only when
                // remember-me is checked. Window_Loaded reads these lines back by position.
                var strPass = username + Environment.NewLine;
                if (ChkSave.IsChecked == true)
                {
                    Settings.Default.RememberMe = true;
                    Settings.Default.Save();
                    strPass += TxtPassword.Password;
                }
                else
                {
                    Settings.Default.RememberMe = false;
                    Settings.Default.Save();
                }

                File.WriteAllText(RootPath + @"data\acc.tmp", strPass);
                // Only the signed-in user may read the stored credentials.
                var security = new FileSecurity();
                // Turns off inherited permissions and drops the inherited rules, so the single
                // rule added next is the file's only access rule.
                security.SetAccessRuleProtection(true, false);
                security.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, AccessControlType.Allow));
                File.SetAccessControl(RootPath + @"data\acc.tmp", security);
            }
            catch (IOException ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        /// <summary>
        ///     Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Releases the dialer, phone book, tray icon and background worker owned by this
            // window.
            Dialer.Dispose();
            PhoneBook.Dispose();
            Ni.Dispose();
            GetData.Dispose();
        }

        /// <summary>
        ///     Called when [connected].
        /// </summary>
        public void OnConnected()
        {
            try
            {
                // Shows the package and location from settings and disables the home navigation.
                // It sets ConnectedYes, which stops the OpenVPN completion line from being handled
                // twice.
                TxtblkPkgHome.Text = Settings.Default.PackageTitle;
                TxtblkLocation.Text = Settings.Default.CurrentLocation;
                LblShow.Visibility = Visibility.Visible;
                LblShow.Content = "Click To Disconnect".ToUpper();
                BtnHome.IsEnabled = false;
                MenuHome.IsEnabled = false;
                ConnectedYes = true;
                LblStatus.Content = ConnectionStatus.Connected;
                var brush = new ImageBrush
                {
                    ImageSource = new BitmapImage(new Uri(RootPath + @"Assets\Home\BtnConnect.png"))
                };
                BtnConnect.Background = brush;
                AppendStatus("Connection successful! \r\n");


                // Starts the reconnect and network watch in Connection_Tick.
                Connection.IsEnabled = true;
                Connection.Start();
            }
            catch (SettingsPropertyNotFoundException e)
            {
                // Only a missing settings property is caught. Other exceptions propagate to the
                // caller.
                e.ToExceptionless().Submit();
            }
        }

        /// <summary>
        ///     Called when [connecting].
        /// </summary>
        public void OnConnecting()
        {
            // Shows the connecting status and zeroes the byte labels. ConnectedYes is cleared so
            // completion handlers can switch to connected.
            BtnConnect.Visibility = Visibility.Visible;
            LblShow.Visibility = Visibility.Collapsed;
            BtnHome.IsEnabled = false;
            LblStatus.Content = Resources.ConnectingMessage;
            ConnectedYes = false;
            LblSendData.Content = "0";
            LblReceivedData.Content = "0";
        }

        /// <summary>
        ///     Called when [default].
        /// </summary>
        public void OnDefault()
        {
            // The common reset used on every failure, cancellation and disconnect. It writes the
            // not-connected status that EstablishConnection and RasBytes_Tick test, clears the
            // list selection, re-enables inputs and zeroes the byte labels.
            LblShow.Visibility = Visibility.Visible;
            LblShow.Content = "click to connect".ToUpper();

            AppendStatus("Disconnected \r\n ");
            var brush = new ImageBrush
            {
                ImageSource = new BitmapImage(new Uri(RootPath + @"Assets\Home\BtnDisconnect.png"))
            };

            BtnConnect.Background = brush;
            TxtblkPkgHome.Text = Settings.Default.PackageTitle;
            TxtblkLocation.Text = Settings.Default.CurrentLocation;
            ConnectedYes = false;
            LblStatus.Content = ConnectionStatus.NotConnected;
            LstServers.SelectedItems.Clear();
            TxtUserName.IsEnabled = true;
            TxtPassword.IsEnabled = true;
            BtnHome.IsEnabled = true;
            MenuHome.IsEnabled = true;
            ChkSave.IsEnabled = true;
            LblSendData.Content = "0";
            LblReceivedData.Content = "0";
        }

        /// <summary>
        ///     Called when [disconnected].
        /// </summary>
        public void OnDisconnected()
        {
            try
            {
                // Reports any exception from the reset instead of letting it escape into a timer
                // or event handler.
                OnDefault();
            }
            catch (Exception e)
            {
                e.ToExceptionless().Submit();
            }
        }

        /// <summary>
        ///     Called when [reconnecting].
        /// </summary>
        public void OnReconnecting()
        {
            // Writes the reconnecting message, which Connection_Tick waits for before it
            // reconnects.
            LblStatus.Content = Resources.ReconnectingMessage;
            ConnectedYes = false;
            LblSendData.Content = "0";
            LblReceivedData.Content = "0";
            AppendStatus("Reconnecting... \r\n");
        }

        /// <summary>
        ///     Adds the registry.
        /// </summary>
        public static void AddToRegistry()
        {
            try
            {
                // Registers the executable under the current user's Run key with the value name
                // EntryName. The path is quoted so a folder with spaces still starts. If the key
                // cannot be opened, rk is null and nothing is written.
                var fileLocation = Assembly.GetExecutingAssembly().Location;
                var rk = Registry.CurrentUser.OpenSubKey(
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                rk?.SetValue(EntryName, "\"" + fileLocation + "\"");
            }
            catch (IOException ex)
            {
                MessageBox.Show(ex.Message, Resources.AppName);
            }
        }

        /// <summary>
        ///     Places the in startup.
        /// </summary>
        /// <param name="isChecked">if set to <c>true</c> [is checked].</param>
        public void PlaceInStartup(bool isChecked)
        {
            try
            {
                // Enabling copies the shortcut from the public desktop into the user's Startup
                // folder. File.Copy does not overwrite, so an existing startup shortcut causes an
                // IOException, which the catch reports.
                var strDesktopLnk = @"C:\Users\Public\Desktop\DalriRen v1.0.lnk";
                var strStartLnk = Environment.GetFolderPath(Environment.SpecialFolder.Startup) +
                                  @"\DalriRen v1.0.lnk";

                if (isChecked)
                {
                    if (File.Exists(strDesktopLnk)) File.Copy(strDesktopLnk, strStartLnk);
                }
                else
                {
                    // Disabling deletes the startup shortcut only if it exists.
                    if (File.Exists(strStartLnk)) File.Delete(strStartLnk);
                }
            }
            catch (IOException ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        /// <summary>
        ///     Removes the registry.
        /// </summary>
        public static void RemoveToRegistry()
        {
            try
            {
                var rk = Registry.CurrentUser.OpenSubKey(
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                // Passing false makes a missing value a no-op instead of an exception.
                rk?.DeleteValue(EntryName, false);
            }
            catch (IOException ex)
            {
                MessageBox.Show(ex.Message, Resources.AppName);
            }
        }

        /// <summary>
        ///     Gets the authentication.
        /// </summary>
        /// <param name="json">The json.</param>
        public void GetAuthentication(string json)
        {
            // Appends the parsed entries to LstAuth rather than replacing them. Anything already
            // in the list stays ahead of them, and Login reads index 0.
            var objResult = JsonConvert.DeserializeObject<List<Authenticate>>(json);
            StaticModels.LstAuth.AddRange(objResult);
        }


        /// <summary>
        ///     Gets the servers.
        /// </summary>
        public void GetServers()
        {
            try
            {
                string data;
                // The endpoint is the configured Url with "servers" appended directly, so the Url
                // must end with a path separator.
                using (var httpClient = new HttpClient())
                {
                    var serversUri = new Uri(Settings.Default.Url + @"servers");
                    data = httpClient.GetData(serversUri, true);
                }

                // AllChildren walks every token, and the first array whose path contains "servers"
                // is used. If none exists, First throws before the list is cleared, so the
                // previous list is kept.
                var jResult = AllChildren(JObject.Parse(data))
                    .First(c => c.Type == JTokenType.Array && c.Path.Contains("servers"))
                    .Children<JObject>();

                // The Select is lazy, so records are added one by one. A missing key or an
                // unparsable field partway through throws and leaves the list holding only the
                // records before it.
                _lstservers.Clear();
                _lstservers.AddRange(jResult.Select(result => new Servers
                {
                    Id = Convert.ToInt32(result["id"].ToString().Trim()),
                    Continent = result["continent"].ToString().Trim(),
                    Country = result["country"].ToString().Trim(),
                    State = result["state"].ToString().Trim(),
                    City = result["city"].ToString().Trim(),
                    Name = result["name"].ToString().Trim(),
                    Dns = result["dns"].ToString().Trim(),
                    Iso = result["iso"].ToString().Trim(),
                    Latitude = Convert.ToDouble(result["lt"].ToString().Trim(), CultureInfo.InvariantCulture),
                    Longitude = Convert.ToDouble(result["lg"].ToString().Trim(), CultureInfo.InvariantCulture),
                    Ip = result["ip"].ToString().Trim(),
                    Port = result["port"].ToString().Trim(),
                    Protocol = GetProtocol(result["protocol"].ToString().Trim()),
                    Ipsec = result["ipsec"].ToString().Trim(),
                    RemoteId = result["remote_id"].ToString().Trim(),
                    TrialImage = CheckIsTrial(result["is_trial"].ToString().Trim()),
                    IsTrail = Convert.ToBoolean(result["is_trial"].ToString().Trim()),
                    FavoriteImage = CheckIsFavorite(result["is_favourited"].ToString().Trim()),
                    Active = Convert.ToBoolean(result["active"].ToString().Trim()),
                    Flag = result["flag"].ToString().Trim(),
                    IsFavorite = Convert.ToBoolean(result["is_favourited"].ToString().Trim())
                }));
            }
            catch (Exception ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        /// <summary>
        ///     Gets the protocol.
        /// </summary>
        /// <param name="trim">The trim.</param>
        /// <returns></returns>
        private static int? GetProtocol(string trim)
        {
            // Case-sensitive mapping from protocol name to code. Any other name, such as "pptp" in
            // lower case, gives 0, which matches no protocol filter. The nullable return type
            // never carries null here.
            var intProtocol = 0;
            switch (trim)
            {
                case "PPTP":
                    intProtocol = 1;
                    break;
                case "L2TP":
                    intProtocol = 2;
                    break;
                case "IKEV2":
                    intProtocol = 3;
                    break;
                case "TCP":
                    intProtocol = 4;
                    break;
                case "UDP":
                    intProtocol = 5;
                    break;
                case "OCP":
                    intProtocol = 6;
                    break;
            }

            return intProtocol;
        }

        /// <summary>
        ///     Checks the is trial.
        /// </summary>
        /// <param name="istrue">The istrue.</param>
        /// <returns></returns>
        private static string CheckIsTrial(string istrue)
        {
            // A trial server gets no overlay image, and every other server gets the lock icon. For
            // example, "True" gives the empty string and "False" gives lock.png.
            var notCurFavourite = RootPath + @"Assets\Location\lock.png";
            return istrue == null ? notCurFavourite : Convert.ToBoolean(istrue) ? string.Empty : notCurFavourite;
        }

        /// <summary>
        ///     Gets the favourite servers.
        /// </summary>
        public void GetFavouriteServers()
        {
            // The favourites item is made visible before the request, so it shows even if the
            // fetch fails.
            ItemFavourite.Visibility = Visibility.Visible;

            try
            {
                string data;
                using (var httpClient = new HttpClient())
                {
                    var serversUri = new Uri(Settings.Default.Url + @"favourites");
                    // Parsed like GetServers, from the first array whose path contains "servers".
                    // Trial images are left empty, and favourite icons are derived from
                    // "is_favourited".
                    data = httpClient.GetData(serversUri, true);
                }

                var jResult = AllChildren(JObject.Parse(data))
                    .First(c => c.Type == JTokenType.Array && c.Path.Contains("servers"))
                    .Children<JObject>();

                _lstFavouriteservers.Clear();
                _lstFavouriteservers.AddRange(jResult.Select(result => new Servers
                {
                    Id = Convert.ToInt32(result["id"].ToString().Trim()),
                    Continent = result["continent"].ToString().Trim(),
                    Country = result["country"].ToString().Trim(),
                    State = result["state"].ToString().Trim(),
                    City = result["city"].ToString().Trim(),
                    Name = result["name"].ToString().Trim(),
                    Dns = result["dns"].ToString().Trim(),
                    Iso = result["iso"].ToString().Trim(),
                    Latitude = Convert.ToDouble(result["lt"].ToString().Trim(), CultureInfo.InvariantCulture),
                    Longitude = Convert.ToDouble(result["lg"].ToString().Trim(), CultureInfo.InvariantCulture),
                    Ip = result["ip"].ToString().Trim(),
                    Port = result["port"].ToString().Trim(),
                    Protocol = GetProtocol(result["protocol"].ToString().Trim()),
                    Ipsec = result["ipsec"].ToString().Trim(),
                    RemoteId = result["remote_id"].ToString().Trim(),
                    TrialImage = string.Empty,
                    FavoriteImage = CheckIsFavorite(result["is_favourited"].ToString().Trim()),
                    Active = Convert.ToBoolean(result["active"].ToString().Trim()),
                    Flag = result["flag"].ToString().Trim(),
                    IsFavorite = Convert.ToBoolean(result["is_favourited"].ToString().Trim())
                }));
            }
            catch (Exception ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        /// <summary>
        ///     Gets the packages.
        /// </summary>
        public void GetPackages()
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var serversUri = new Uri(Settings.Default.Url + @"packages");
                    // An empty reply returns before parsing, leaving the previous package list in
                    // place.
                    var data = httpClient.GetData(serversUri, false);

                    if (string.IsNullOrEmpty(data)) return;

                    // Uses the first array in the reply whose path contains "packages". If there
                    // is none, the exception is caught and nothing is bound.
                    var jResult = AllChildren(JObject.Parse(data))
                         .First(c => c.Type == JTokenType.Array && c.Path.Contains("packages"))
                         .Children<JObject>();

                    StaticModels.LstPackages.Clear();
                    StaticModels.LstPackages.AddRange(jResult.Select(
                        result => new Packages
                        {
                            PackageId = result["packageId"].ToString().Trim(),
                            Title = result["title"].ToString().Trim(),
                            ShortName = result["shortName"].ToString().Trim(),
                            Price = Convert.ToDouble(result["price"].ToString().Trim(), CultureInfo.InvariantCulture),
                            BillingCycle = result["billingCycle"].ToString().Trim(),
                            Identifier = result["identifier"].ToString().Trim()
                        }
                    ));
                }

                // An Error value above zero on the first package shows its Message. Otherwise the
                // list is bound, and the upgrade panel is shown in both cases.
                if (StaticModels.LstPackages.Count <= 0) return;

                if (StaticModels.LstPackages?[0].Error > 0)
                {
                    MessageBox.Show(StaticModels.LstPackages[0].Message, Resources.AppName);
                }
                else if (StaticModels.LstPackages != null) LstPackages.ItemsSource = StaticModels.LstPackages;

                LoginPanel.Visibility = Visibility.Collapsed;
                UpgradePanel.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        /// <summary>
        /// A depth-first, pre-order walk: each child is yielded before its descendants. For
        /// {"data":{"servers":[…]}} it yields the "data" property, its object, the "servers"
        /// property, and then the array whose Path is "data.servers".
        /// </summary>
        private static IEnumerable<JToken> AllChildren(JToken json)
        {
            foreach (var c in json.Children())
            {
                yield return c;
                foreach (var cc in AllChildren(c))
                {
                    yield return cc;
                }
            }
        }

        #endregion
    }
}
