/*
 * Builds and drives the home page's server browser. It reads the parent server groups from the
 * shared settings, filters each group's child servers by the active protocol, and shows them
 * either as one row per country or as a flat list of servers. On load it takes the admin, version
 * and split-tunnelling objects from the "Splash1" window and adds one radio button per group plus
 * a Favourites button. It then checks for an existing connection, replays any pending server and
 * sends the split-tunnelling flag to the service. Connect, reconnect, disconnect and upgrade
 * prompts go to the "Main1" window, while serOrDvpn, serORco, items, Childitems and favClicked
 * carry the selection state between handlers. setprotocol runs first in the load handler so that
 * setproto holds the protocol that settingServers filters on.
 */
using AdminTools;
using DalriRen.Screens.Windows;
using DalriRenLibrary;
using DalriRenLibrary.Properties;
using DalriRenModel;
using DalriRenModel.Models;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DalriRen.Screens.Pages
{
    /// <summary>
    /// Interaction logic for Home.xaml
    /// </summary>
    public partial class Home : Page
    {       
        /// <summary>
        /// "Country" while the country rows are shown and "Servers" in server mode; BtnServer_Click
        /// reads it to decide whether the clicked row is a country, which gets its least-loaded
        /// enabled server, or a single server.
        /// </summary>
        public string serORco = "Country";
        /// <summary>
        /// Name of the selected parent group, matched against New_ParentServers.name; the value
        /// "Favourites" makes settingServers merge favourited servers from every group. It starts
        /// as "Countries", which is the radio button checked on load.
        /// </summary>
        public string serOrDvpn = "Countries";
        /// <summary>
        /// Set by btnFav_Click; BtnServer_Click and btnServer_MouseDoubleClick skip connecting
        /// while it is true and then clear it.
        /// </summary>
        bool favClicked = false;
        private readonly string AppDataFolder =
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
        + "\\" + "DalriRen";
        private string MsgStr;
        public AdminTools.VPNAdmin vADMIN;
        /// <summary>
        /// Read once when the page is created and used as the protocol filter when defaultProtocol
        /// is "AUTO"; setprotocol re-reads ProtoAuto on each call instead.
        /// </summary>
        public string AutoProtocol = Settings.Default.ProtoAuto;
        /// <summary>
        /// Parent groups from the last settingServers call; the load handler makes one radio button
        /// per entry.
        /// </summary>
        List<New_ParentServers> items = new List<New_ParentServers>();                
        /// <summary>
        /// Servers of the selected group that match setproto, or the favourites merged from all
        /// groups; listitems and BtnServer_Click read it, and btnfavServer_Click changes flags in
        /// place.
        /// </summary>
        List<New_Servers> Childitems = new List<New_Servers>();                         
        bool TmpChk;
        private string setproto;
        string CurVer = "";
        private readonly string ln = Environment.NewLine;
        New_ParentServers[] servers;
        private AdminTools.SplitTunnelingController STC;

        public Home()
        {
            // Each lookup takes the first open Splash window named "Splash1"; First throws
            // InvalidOperationException if there is none, so the page can only be built while that
            // window exists. vADMIN must be assigned before the logging call below.
            vADMIN = ((Splash)Application.Current.Windows.OfType<Splash>().First(item => item.Name == "Splash1")).vADMIN;
            CurVer = ((Splash)Application.Current.Windows.OfType<Splash>().First(item => item.Name == "Splash1")).CurVer;
            STC = ((Splash)Application.Current.Windows.OfType<Splash>().First(item => item.Name == "Splash1")).STC;
            vADMIN.wqLG.WriteLogS("H:Loading");
            STC = ((Splash)Application.Current.Windows.OfType<Splash>().First(item => item.Name == "Splash1")).STC;
            InitializeComponent();
        }

        private async void PgeHome_Loaded(object sender, RoutedEventArgs e)
        {
            // Must come before settingServers, whose filter compares each server's protocol with
            // setproto.
            setprotocol();
            serORco = "Country";
         
            // The server refresh runs on its own thread and is not awaited, so the page goes on
            // building its lists at once; the refresh result is not used here.
            new Thread(async () =>
            {
                NewServersData serdata = await DalriRenLibrary.vpn.servers();
                if (!serdata.status)
                {
                    if (serdata.message.Contains("Server has not listed properly"))
                    {
                    }
                }
                return;
            }).Start();
            // With no stored selection, the first server for the default protocol is stored so
            // later connect calls have a server to use.
            if (DalriRenLibrary.App.Settings.getServer() == null)
            {
                DalriRenLibrary.App.Settings.setServer(DalriRenLibrary.App.Settings.firstServer(DalriRenLibrary.App.Settings.defaultProtocol));
            }

            // Fills items so the radio buttons below can be created.
            settingServers();
            Style TransparentButtonStlye = (Style)Resources["TransparentButton"];
            RadioButton ProtRadBtn;
            // All buttons share the group "MainServers", so checking one unchecks the rest; the
            // button text is the group name, which BtnParentServer_Click copies into serOrDvpn.
            foreach (New_ParentServers x in items)
            {

                ProtRadBtn = new RadioButton();
                ProtRadBtn.Height = 25;
                ProtRadBtn.Width = 90;
                ProtRadBtn.IsChecked = false;
                ProtRadBtn.Content = x.name;
                ProtRadBtn.FontSize = 12;
                ProtRadBtn.FontStretch = FontStretches.UltraExpanded;
                ProtRadBtn.GroupName = "MainServers";
                ProtRadBtn.Cursor = Cursors.Hand;
                ProtRadBtn.Margin = new Thickness(0, 0, 0, 0);
                ProtRadBtn.Padding = new Thickness(10, 0, 0, 0);
                ProtRadBtn.Click += BtnParentServer_Click;
                ProtRadBtn.Style = TransparentButtonStlye;
                // Pre-checks the button that matches the initial serOrDvpn value.
                if (x.name == "Countries")
                {
                    ProtRadBtn.IsChecked = true;
                }
                pstack.Children.Add(ProtRadBtn);
            }
            // The Favourites button is added by hand and does not come from server data; its text
            // selects the favourites branch in settingServers.
            ProtRadBtn = new RadioButton();
            ProtRadBtn.Height = 25;
            ProtRadBtn.Width = 90;
            ProtRadBtn.IsChecked = false;
            ProtRadBtn.Content = "Favourites";
            ProtRadBtn.FontSize = 12;
            ProtRadBtn.FontStretch = FontStretches.UltraExpanded;
            ProtRadBtn.GroupName = "MainServers";
            ProtRadBtn.Cursor = Cursors.Hand;
            ProtRadBtn.Margin = new Thickness(0, 0, 0, 0);
            ProtRadBtn.Padding = new Thickness(10, 0, 0, 0);
            ProtRadBtn.Click += BtnParentServer_Click;
            ProtRadBtn.Style = TransparentButtonStlye;
            pstack.Children.Add(ProtRadBtn);

            listParentitems();
            // listitems calls settingServers again and, because serOrDvpn is "Countries" at this
            // point, binds the country list.
            listitems();
            bool isVPNConnected;
            // If a tunnel is already up, the main window is moved to its connected state, and
            // protocols in openvpnProtocols get CheckOpenVPNStatus first. Any exception here is
            // swallowed so that loading continues.
            try
            {
                isVPNConnected = DalriRenLibrary.vpn.isConnected();
                vADMIN.wqLG.WriteLog(string.Format("H:isConnected():{0}", isVPNConnected));
                if (isVPNConnected)
                {
                    if (DalriRenLibrary.App.Settings.openvpnProtocols.Contains(DalriRenLibrary.App.Settings.defaultProtocol))
                    {
                        ((Main)System.Windows.Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))).CheckOpenVPNStatus();
                    }
                    DalriRenLibrary.vpn.getConnectedServer();
                    try
                    {
                        // A failure to record the connected server is ignored, so onConnected
                        // still runs.
                        DalriRenLibrary.App.Settings.setServerConnect();
                    }
                    catch (Exception)
                    {
                    }
                    ((Main)System.Windows.Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))).onConnected();
                }
                else
                {
                    vADMIN.wqLG.WriteLog("H:getip");
                    // The public IP is fetched only when no connection exists; the log records
                    // only whether the response was null.
                    DalriRenLibrary.Responses.MainIPResponse TmpRI = await DalriRenLibrary.vpn.getip();
                    vADMIN.wqLG.WriteLog(string.Format("  H:vpn.getip={0}", TmpRI == null));
                }
            }
            catch (Exception)
            {
            }

            // A queued server is handed to reConnect once and then cleared; if reConnect throws,
            // the clear is skipped and the value stays set.
            if (DalriRenLibrary.App.Settings.PendingServerforConnection != null)
            {
                try
                {
                    ((Main)System.Windows.Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))).reConnect(DalriRenLibrary.App.Settings.PendingServerforConnection);
                    DalriRenLibrary.App.Settings.PendingServerforConnection = null;
                }   
                catch (Exception)
                {

                }
            }
            // Sends the stored split-tunnelling flag to the service client. On a faulted channel
            // or any other exception, the service is recreated and the call tried once more. A
            // second failure is logged only in the general branch and is silent after a faulted
            // channel.
            try
            {
                bool SplitTunnelingStatus;
                SplitTunnelingStatus = DalriRenLibrary.App.Settings.GetSplitTunnelingON();
                vADMIN.wqLG.WriteLog("H:SplitTunnelingStatus_SET");
                vADMIN.wqLG.WriteLog(string.Format("{0}", vADMIN.RegInfo.FoundVPN));
                DalriRenLibrary.App.Settings.LOG_ServiceStatus("H:SplitTunnelingStatus_SET");
                DalriRenLibrary.App.Settings.client.SplitTunnelingStatus_SET(SplitTunnelingStatus);
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException)
            {
                vADMIN.wqLG.WriteLog("H: ERR; (Service Communication) SplitTunnelingStatus_SET");
                DalriRenLibrary.App.Settings.ReCreateService();
                try
                {
                    bool SplitTunnelingStatus;
                    SplitTunnelingStatus = DalriRenLibrary.App.Settings.GetSplitTunnelingON();
                    DalriRenLibrary.App.Settings.client.SplitTunnelingStatus_SET(SplitTunnelingStatus);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                DalriRenLibrary.App.Settings.ReCreateService();
                try
                {
                    bool SplitTunnelingStatus;
                    SplitTunnelingStatus = DalriRenLibrary.App.Settings.GetSplitTunnelingON();
                    DalriRenLibrary.App.Settings.client.SplitTunnelingStatus_SET(SplitTunnelingStatus);
                }
                catch (Exception ex)
                {
                    vADMIN.wqLG.WriteLog("H: SplitTunnelingStatus_SET ERR: " + ex.Message);
                }
            }
            vADMIN.wqLG.WriteLog("H:Loaded");
            // Writes a snapshot of the current settings to the log.
            LogValues("Home Page");
        }

        public void listParentitems()
        {                       
        }
        /// <summary>
        /// Rebuilds Childitems and binds one of two views. In country mode it groups by country:
        /// enable is the highest enable value, so a country with servers at 0 and 1 shows as 1.
        /// flag is the smallest flag of the group when enable is 1, and otherwise the largest.
        /// </summary>
        public void listitems()
        {            
            vADMIN.wqLG.WriteLog("H: Reading Data, started");
            settingServers();
            if (serOrDvpn == "Countries")
            {
                serORco = "Country";
                List<New_Servers> orderedChildServers = Childitems.OrderBy(u => u.country).GroupBy(u => u.country).Select(x => new New_Servers
                {
                    country = x.Max(y1 => y1.country),
                    enable = x.Max(y1 => y1.enable),
                    flag = x.Max(y1 => y1.enable) == 1 ? x.Min(y1 => y1.flag) : x.Max(y1 => y1.flag),
                }).ToList();
                // Country rows fill ServerList; the server rows further down fill ServerList1.
                ServerList.ItemsSource = orderedChildServers;
                countrystake.Visibility = Visibility.Visible;
                serverstake.Visibility = Visibility.Collapsed;
            }
            else
            {
                serORco = "Servers";
                // Childitems is already filtered by setproto, so this second protocol filter keeps
                // only servers that match both values. Results are sorted by server_name.
                if (DalriRenLibrary.App.Settings.defaultProtocol == "AUTO")
                {
                    List<New_Servers> orderedChildServers = Childitems.Where(cou => cou.protocol == AutoProtocol).OrderBy(u => u.server_name).ToList();
                    ServerList1.ItemsSource = orderedChildServers;
                }
                else
                {
                    List<New_Servers> orderedChildServers = Childitems.Where(cou => cou.protocol == DalriRenLibrary.App.Settings.defaultProtocol).OrderBy(u => u.server_name).ToList();
                    ServerList1.ItemsSource = orderedChildServers;
                }
                // Only one of the two panels is visible at a time, and the panel matches the list
                // that was just bound.
                countrystake.Visibility = Visibility.Collapsed;
                serverstake.Visibility = Visibility.Visible;
            }
            vADMIN.wqLG.WriteLog("H: Reading Data, done");
        }
        /// <summary>
        /// Reconnects to the stored server. If a connection exists, it is first closed with
        /// IntentionalDisconnect set. connecting and IntentionalConnect are set before connect,
        /// which is not awaited. Errors go to the error-reporting helper with the tag "I-7".
        /// </summary>
        private async void BtnServerConnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                vADMIN.wqLG.WriteLog("H:Connect");
                bool SplitTunnelingStatus;
                SplitTunnelingStatus = DalriRenLibrary.App.Settings.GetSplitTunnelingON();
                bool tabDriverInstalled = vADMIN.SysTool.isTapDriverInstalled();
                vADMIN.wqLG.WriteLogS(string.Format("H:TAB:{0}", tabDriverInstalled));

                // The result is kept in the TmpChk field, not in a local variable.
                TmpChk = DalriRenLibrary.vpn.isConnected();
                vADMIN.wqLG.WriteLog(string.Format("H:IsConnected: {0}", TmpChk));
                if (TmpChk)
                {
                    DalriRenLibrary.App.Settings.IntentionalDisconnect = true;
                    await ((Main)Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))).disconnect();
                }
                DalriRenLibrary.App.Settings.connecting = true;
                DalriRenLibrary.App.Settings.IntentionalConnect = true;
                ((Main)Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))).connect();
                await Task.Delay(100);
            }
            catch (Exception myex)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Pages\\Home.xaml.cs", "I-7", "BtnServerConnect_Click()", myex.Message, myex, "");
            }
        }

        /// <summary>
        /// Closes the current tunnel with IntentionalDisconnect set, so the disconnect is marked as
        /// user-requested. Errors are reported through the same helper and tag.
        /// </summary>
        private async void btnServerDisConnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                vADMIN.wqLG.WriteLog("Home.cs->btnServerDisConnect_Click");
                LogValues("btnServerDisConnect_Click");
                DalriRenLibrary.App.Settings.IntentionalDisconnect = true;
                await ((Main)Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))).disconnect();
            }
            catch (Exception myex)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Pages\\Home.xaml.cs", "I-7", "btnServerDisConnect_Click()", myex.Message, myex, "");
            }
        }

        /// <summary>
        /// Stores the server in settings. A null server is logged and ignored. A failure to store
        /// it is logged, and the outer catch reports anything thrown while that is handled.
        /// </summary>
        public void setServer(New_Servers server)
        {
            try
            {
                if (server == null)
                {
                    vADMIN.wqLG.WriteLog("H:setServer(), Server is NULL");
                    return;
                }
                try
                {
                    DalriRenLibrary.App.Settings.setServer(server);
                }
                catch (Exception myex)
                {
                    MsgStr = "H:setServer() ERR: " + myex.Message + ln + myex.ToString();
                    vADMIN.wqLG.WriteLog(MsgStr);
                }
            }
            catch (Exception myex)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Pages\\Home.xaml.cs", "I-7", "setServer()", myex.Message, myex, "");
            }
        }

        /// <summary>
        /// Resolves the protocol used for filtering. With defaultProtocol "AUTO" it returns
        /// Settings.Default.ProtoAuto; otherwise it returns defaultProtocol unchanged. The result
        /// is also written to setproto and SelectedProtocol.
        /// </summary>
        public string setprotocol()
        {
            if (DalriRenLibrary.App.Settings.defaultProtocol == "AUTO")
            {
                setproto = Settings.Default.ProtoAuto;
                DalriRenLibrary.App.Settings.SelectedProtocol = setproto;
                return (setproto);
            }
            setproto = DalriRenLibrary.App.Settings.defaultProtocol;
            DalriRenLibrary.App.Settings.SelectedProtocol = setproto;
            return (setproto);
        }

        /// <summary>
        /// Clears both lists and walks every parent group. A group whose name equals serOrDvpn
        /// replaces Childitems with its servers for setproto. In Favourites mode, each group's
        /// favourited servers for setproto are appended, so a server that appears in two groups is
        /// listed twice.
        /// </summary>
        public void settingServers()
        {
            items.Clear();
            Childitems.Clear();
            List<New_Servers> FavList = new List<New_Servers>();
            servers = DalriRenLibrary.App.Settings.getParentServers();
            foreach (var server in servers)
            {
                items.Add(server);
                if (server.name == serOrDvpn)
                {
                    Childitems = new List<New_Servers>(server.servers.Where(u => u.protocol == setproto));
                }
                else if (serOrDvpn == "Favourites")
                {
                    FavList = new List<New_Servers>(server.servers.Where(u => u.protocol == setproto && u.is_favourited == true));
                    Childitems.AddRange(FavList);
                }
            }
        }

        /// <summary>
        /// The label text comes from FindName in the button's name scope. In country mode the
        /// country's servers are sorted by connection_count, ascending. For counts 40 and 25
        /// enabled and 10 disabled, the server with 25 is chosen. With none enabled, the upgrade
        /// prompt opens instead.
        /// </summary>
        private void BtnServer_Click(object sender, RoutedEventArgs e)
        {
            Label ServerNamelbl = (sender as Button).FindName("lblListServerName") as Label;
            string coun = ServerNamelbl.Content.ToString();
            if (serORco == "Country")
            {
                int enableCheckcounter = 0;
                IEnumerable<New_Servers> counserver = Childitems.OrderBy(u => u.connection_count).Where(u => u.country == coun);
                foreach (New_Servers serques in counserver)
                {
                    if (serques.enable == 1)
                    {
                        enableCheckcounter += 1;
                    }
                }
                if (enableCheckcounter == 0)
                {
                    ((Main)Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))).checkUpgrade("server");
                    return;
                }
                New_Servers server = counserver.Where(u => u.enable == 1).First();
                // Binds the page to the chosen server.
                this.DataContext = server;

                // While connected, the user must confirm before reConnect; otherwise the server is
                // stored and connect runs directly.
                if (DalriRenLibrary.vpn.isConnected())
                {
                    if (MessageBox.Show("Do you want to connect to this server?", " Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        DalriRenLibrary.App.Settings.IntentionalConnect = true;
                        ((Main)Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))).reConnect(server);
                    }
                }
                else
                {
                    ((Main)Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))).setServer(server);
                    ((Main)Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))).connect();
                }
            }
            else
            {
                // In server mode the row's DataContext is the server itself; enable 0 opens the
                // upgrade prompt instead of connecting.
                if (((New_Servers)((Button)sender).DataContext).enable == 0)
                {
                    ((Main)Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))).checkUpgrade("server");
                    return;
                }
                if (!favClicked)
                {
                    if (DalriRenLibrary.vpn.isConnected())
                    {
                        if (MessageBox.Show("Do you want to connect to this server?", " Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            DalriRenLibrary.App.Settings.IntentionalConnect = true;
                            ((Main)Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))).reConnect((New_Servers)((Button)sender).DataContext);
                        }
                    }
                    else
                    {
                        ((Main)Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))).setServer((New_Servers)((Button)sender).DataContext);
                        ((Main)Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))).connect();
                    }
                }
                // Cleared whether or not a connection was attempted, so that only the one click
                // after a favourite toggle is skipped.
                favClicked = false;
            }
        }

        /// <summary>
        /// Opens the options page only while disconnected. If isConnected throws, the error is
        /// logged and the page treats the VPN as disconnected; while connected, a notice is shown
        /// instead.
        /// </summary>
        private void SettingsBtn_Click(object sender, RoutedEventArgs e)
        {
            vADMIN.wqLG.WriteLog("H:BtnSettings");
            LogValues("Home Page (Settings)");
            bool isVPNConnected = false;
            try
            {
                isVPNConnected = DalriRenLibrary.vpn.isConnected();
            }
            catch (Exception myex)
            {
                MsgStr = "ERR,H:BtnSettings-> " + myex.Message + ln + myex.ToString();
                vADMIN.wqLG.WriteLogS(MsgStr);
            }
            if (isVPNConnected)
            {
                try
                {
                    vpn.notify("Please disconnect vpn first.", Application.Current.Windows.OfType<Main>().First(item => item.Name == "Main1"));
                }
                catch (Exception myex)
                {
                    MsgStr = "H:SettingsBtn_Click(vpn.notify())" + ln + myex.Message + ln + myex.ToString();
                    vADMIN.wqLG.WriteLogS(MsgStr);
                }
                return;
            }
            ((Main)Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))).ContentFrame.Source = new Uri("Pages/OptionsST.xaml", UriKind.Relative);
        }

        /// <summary>
        /// Shows the loading animation and checks internet access first; without it, the animation
        /// is hidden and nothing else happens. Otherwise it asks settings for a smart server,
        /// stores it through setServer and connects.
        /// </summary>
        private async void btnSmartConnect_Click(object sender, RoutedEventArgs e)
        {
            ((Main)Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))).loadinggif(true);
            if (!await DalriRenLibrary.vpn.IsInternetAvailable((Window)Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))))
            {
                ((Main)Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))).loadinggif(false);
                return;
            }
            DalriRenLibrary.App.Settings.connecting = true;
            New_Servers serversmart = await DalriRenLibrary.App.Settings.smartserver();

            setServer(serversmart);
            DalriRenLibrary.App.Settings.IntentionalConnect = true;
            ((Main)Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))).connect();
        }
        /// <summary>
        /// Hover highlight on a server name; MouseLeave sets it back to white.
        /// </summary>
        private void LblListServerName_MouseEnter(object sender, MouseEventArgs e)
        {
            ((Label)sender).Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 192, 7));
        }
        private void LblListServerName_MouseLeave(object sender, MouseEventArgs e)
        {
            ((Label)sender).Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
        }
        private void ServerConnectInActiveImage_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void ServerConnectInActiveImage_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void ServerConnectActiveImage_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void ServerConnectActiveImage_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// favClicked is set first so that the server click from the same press does not connect.
        /// The flag is toggled on the row's Server object, and the lists are rebuilt before the
        /// remote call. The stored servers array is then updated by id and saved. A missing id
        /// makes First throw, which is logged.
        /// </summary>
        private async void btnFav_Click(object sender, RoutedEventArgs e)
        {
            favClicked = true;
            Server server = (Server)((Button)sender).DataContext;
            if (server.is_favourited == true)
            {
                server.is_favourited = false;
            }
            else
            {
                server.is_favourited = true;
            }
            listitems();
            try
            {
                await vpn.favserver(server);
                New_Servers[] xservers = DalriRenLibrary.App.Settings.getServers();
                xservers.                
                Where(item => item.id == server.id).First().is_favourited=server.is_favourited;
                DalriRenLibrary.App.Settings.setServers(xservers);                
            }
            catch (Exception myex)
            {
                MsgStr = "H:btnFav_Click(), ERR: " + myex.Message + ln + myex.ToString();
                vADMIN.wqLG.WriteLog(MsgStr);
            }
        }

        /// <summary>
        /// Scrolls the server list down by 50 device-independent units from its current offset.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            MsgStr = "H:Button_Click(), started";
            vADMIN.wqLG.WriteLog(MsgStr);
            double value = ServerScrollViewer.VerticalOffset;
            ServerScrollViewer.ScrollToVerticalOffset(value + 50);
        }

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private void searchServer_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void searchServer_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Unlike BtnServer_Click, both branches call reConnect with the row's server; only the
        /// connected branch asks for confirmation.
        /// </summary>
        private void btnServer_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!favClicked)
            {
                if (vpn.isConnected())
                {
                    if (MessageBox.Show("Do you want to connect to this server?", " Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        DalriRenLibrary.App.Settings.IntentionalConnect = true;
                        ((Main)Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))).reConnect((New_Servers)((Button)sender).DataContext);
                    }
                }
                else
                {
                    DalriRenLibrary.App.Settings.IntentionalConnect = true;
                    ((Main)Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1"))).reConnect((New_Servers)((Button)sender).DataContext);
                }
            }
            favClicked = false;
        }

        private void searchServer_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
        /// <summary>
        /// The radio button text becomes the selected group name, and the lists are rebuilt for it.
        /// </summary>
        private void BtnParentServer_Click(object sender, RoutedEventArgs e)
        {            
            object content = (sender as RadioButton).Content;
            serOrDvpn = content.ToString();
            listitems();
        }

        /// <summary>
        /// Opens the server list for the clicked country. Servers come from getParentServers and
        /// not from Childitems. In the Countries group they are filtered by country and protocol
        /// and sorted by name. Other groups bind all their servers without a protocol filter.
        /// </summary>
        private void btnCountryServer_Click(object sender, RoutedEventArgs e)
        {
            serORco = "Servers";
            Label ServerNamelbl = (sender as Button).FindName("lblListServerName") as Label;
            string country = ServerNamelbl.Content.ToString();
            vADMIN.wqLG.WriteLog("H: Reading Data, started");
            int i = 1;
            New_Servers[] childServers;
            List<New_Servers> orderedChildServers = new List<New_Servers>();
            foreach (New_ParentServers item in DalriRenLibrary.App.Settings.getParentServers())
            {
                i = i + 1;
                if (item.name == serOrDvpn)
                {
                    orderedChildServers = new List<New_Servers>(item.servers);
                    if (serOrDvpn == "Countries")
                    {
                        childServers = orderedChildServers.Where(cou => cou.country == country).ToList().ToArray();
                        if (DalriRenLibrary.App.Settings.defaultProtocol == "AUTO")
                        {
                            List<New_Servers> x = childServers.Where(cou => cou.protocol == AutoProtocol).OrderBy(u => u.server_name).ToList();
                            ServerList1.ItemsSource = x;
                        }
                        else
                        {
                            List<New_Servers> x1 = childServers.Where(cou => cou.protocol == DalriRenLibrary.App.Settings.defaultProtocol).OrderBy(u => u.server_name).ToList();
                            ServerList1.ItemsSource = x1;
                        }
                        countrystake.Visibility = Visibility.Collapsed;
                        serverstake.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ServerList1.ItemsSource = orderedChildServers;
                    }
                }
            }
            vADMIN.wqLG.WriteLog("H: Reading Data, done");
            // Marks the routed click as handled so that handlers on enclosing elements do not also
            // receive it.
            e.Handled = true;
        }

        public void countrychildserver(string coun)
        {
        }

        /// <summary>
        /// The new state is chosen from the current heart image URI: the unfavourite image means
        /// favourite now, and the reverse. Childitems entries with the same id get the flag. If the
        /// image matches neither URI, nothing is toggled, but the server is still sent to
        /// FavUnfavServer.
        /// </summary>
        private async void btnfavServer_Click(object sender, RoutedEventArgs e)
        {
            // Stops the click from bubbling to the row button, which would otherwise start a
            // connect.
            e.Handled = true;
            New_Servers server = (New_Servers)((Button)sender).DataContext;
            Image img = (sender as Button).FindName("favUnfavImg") as Image;

            if (img.Source.ToString()== "pack://application:,,,/Assets/new-unfavourite.png")
            {
                img.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/new-favourite.png"));
                Childitems.Where(u => u.id == server.id).ToList().ForEach(s => s.is_favourited = true);
            }
            else if (img.Source.ToString() == "pack://application:,,,/Assets/new-favourite.png")
            {
                img.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/new-unfavourite.png"));
                Childitems.Where(u => u.id == server.id).ToList().ForEach(s => s.is_favourited = false);
            }
            
            await vpn.FavUnfavServer(server);
            e.Handled = true;
        }

        private void ServerList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Writes a framed block of the current protocol, split-tunnelling, startup, kill-switch,
        /// redial and auto-connect settings under the given title.
        /// </summary>
        private void LogValues(string Title)
        {
            vADMIN.wqLG.WriteLog("--------------------" + Title + "-----------------------------");
            vADMIN.wqLG.WriteLog("         Default Protocol: " + DalriRenLibrary.App.Settings.defaultProtocol);
            vADMIN.wqLG.WriteLog(string.Format("          Split Tunneling: {0}", DalriRenLibrary.App.Settings.GetSplitTunnelingON()));
            vADMIN.wqLG.WriteLog(string.Format("        Launch at Startup: {0}", OSTools.IsAppLaunchAtStartup()));
            vADMIN.wqLG.WriteLog(string.Format("     Internet Kill Switch: {0}", DalriRenLibrary.App.Settings.getinternetKillSwitch()));
            vADMIN.wqLG.WriteLog(string.Format("     Redial Automatically: {0}", DalriRenLibrary.App.Settings.getredialAutomatically()));
            vADMIN.wqLG.WriteLog(string.Format("Auto Connect after Launch: {0}", DalriRenLibrary.App.Settings.getautoconnect()));
            vADMIN.wqLG.WriteLog("------------------------------------------------------");
        }
    }
}
