/*
 * Main window of a VPN client. It takes the admin tools, the split-tunnelling controller and the
 * saved-URL table from the splash window, starts and tears down connections, and keeps the labels,
 * progress arc and tray icon in step with the link. A connect runs through connect(), which checks
 * the account and the TAP driver, and then connect(int), which arms the fallback check and starts
 * vpn.connect on a worker thread. Success is reported later by the OpenVPN log scan, the WireGuard
 * up-file watcher or the RAS watcher, and each of these calls onConnected. Drops can come from
 * disconnect, the down-file watcher, the RAS watcher, the 13-second connectivity timer or process
 * exit, and they lead to onDisconnect, which redials or applies the kill switch. The timers decide
 * between redial, protocol fallback and kill switch from static Settings flags
 * (IntentionalConnect, IntentionalDisconnect, connecting, disconnecting) and from the reconnect
 * and autoprototime fields.
 */
using AdminTools;
using DalriRen.Sync;
using DalriRenLibrary;
using DalriRenLibrary.Library.DalriRen;
using DalriRenModel.Models;
using Microsoft.Expression.Drawing.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DalriRen.Properties;
using Microsoft.VisualBasic;
using DotRas;
using Settings = DalriRenLibrary.App.Settings;

namespace DalriRen.Screens
{
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : Window
    {
        /// <summary>
        /// Win32 message for a left-button press in the non-client area, and the hit-test value for
        /// the caption. Window_MouseDown sends the two together so that the system starts a window
        /// drag.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;
        /// <summary>
        /// Saved-URL table, taken from the splash window or rebuilt by LoadSavedURLs_OLD. URL_Add,
        /// URL_Edit and URL_Remove change it and then rewrite XMLFileName, so it must be non-null
        /// before any of them is called.
        /// </summary>
        public DataTable dtMSavedURLs;
        public bool IsLatestList;

        /// <summary>
        /// These timers are static, so every Main instance shares them. The constructor attaches
        /// its handlers to them, and Main1_Closing stops them for all instances.
        /// </summary>
        public static DispatcherTimer ConnectionChecker { get; } = new DispatcherTimer();

        public static DispatcherTimer OpenVpnStatus { get; } = new DispatcherTimer();
        public static DispatcherTimer OpenVpnLogs { get; } = new DispatcherTimer();

        /// <summary>
        /// Started from connect(int)'s worker thread when the connectivity check after an attempt
        /// fails. The constructor sets its 12-second interval.
        /// </summary>
        public static DispatcherTimer RedialCheck { get; } = new DispatcherTimer();

       
        /// <summary>
        /// Instance timer that the constructor starts at once; it drives ConnectionStatus_Tick
        /// until Main1_Closing stops it.
        /// </summary>
        public DispatcherTimer connectionStatus { get; } = new DispatcherTimer();
        /// <summary>
        /// Drives timer_Tick, which polls for the splash URL table. The constructor replaces this
        /// first instance and gives the new one its interval and handler.
        /// </summary>
        private DispatcherTimer HOSTTimer = new DispatcherTimer();

        /// <summary>
        /// user32 bindings used by Window_MouseDown to hand a left-button drag over to the system.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
        public static extern bool ReleaseCapture();
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Reused for two different checks: connect() stores the TAP-driver result here, and
        /// BtnServerConnect_Click stores the connected state. Its value therefore depends on which
        /// of them ran last.
        /// </summary>
        public bool TmpChk = false;
        /// <summary>
        /// Refreshed from Settings.GetSplitTunnelingON in LoadSavedURLs_OLD and onConnected; when
        /// true, onConnected adds the split-tunnelling notice to its toast.
        /// </summary>
        public bool IsSTAllow = false;

        private string ln = Environment.NewLine;

        /// <summary>
        /// Text of the form "IP " plus the server address. setServer, Loaded and
        /// btnFastestServer_Click set it, and onConnected copies it into lblLocation.
        /// </summary>
        public string ConnectedIPLocation;
        /// <summary>
        /// UserIP, UserCountry and Userflag describe the user's own public address.
        /// SetUserCurrentLocationIP fills them, and GetUserCurrentLocationIP shows them while the
        /// link is down.
        /// </summary>
        public string UserIP;
        public string UserCountry;
        public string Userflag;


        /// <summary>
        /// True while connect() installs the TAP driver. ConnectionChecker_Tick skips the AUTO
        /// protocol switch while it is set. connect(int) clears it after Settings.openVPN, and
        /// connect() clears it when the driver is still missing.
        /// </summary>
        public bool IsTapInstalling;
        /// <summary>
        /// Per-user local application data folder; it holds IPList.xml and the options log that
        /// Loaded deletes.
        /// </summary>
        private string AppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\DalriRen";
        /// <summary>
        /// Raised only when a ConnectionChecker tick finds the link down in AUTO mode. A protocol
        /// switch happens only on the tick that brings it to exactly 1.
        /// </summary>
        public int autoprototime = 0;


        /// <summary>
        /// Set to true around the protocol switch in ConnectionChecker_Tick and cleared after each
        /// AUTO-mode check.
        /// </summary>
        public bool IsChangingProto;
        /// <summary>
        /// Default gateway of the network card, read once at load through NICGateWay(false).
        /// </summary>
        private string DefaGWayIP;

        /// <summary>
        /// Counts timer_Tick calls for the log. It starts at 1, so the first tick logs 1.
        /// </summary>
        int TimerCnt = 1;
        /// <summary>
        /// Path of IPList.xml, built in the constructor; every URL edit rewrites this file.
        /// </summary>
        private string XMLFileName;
        private string MsgStr;
        private string CurVer;
        public AdminTools.SplitTunnelingController STC;

        /// <summary>
        /// These fields hold the delegates attached to vpn.watcher, so that Begin and Main1_Closing
        /// can detach the same handlers. On the first Begin they are null, and removing a null
        /// handler from an event does nothing.
        /// </summary>
        public EventHandler<DotRas.RasConnectionEventArgs> watcherconnected;
        public EventHandler<DotRas.RasConnectionEventArgs> watcherdisconnected;


        /// <summary>
        /// Request to redial. onDisconnect checks it before the kill-switch branch, so a true value
        /// turns a teardown into a fresh connect. reConnect sets it, and it is cleared before each
        /// redial.
        /// </summary>
        public bool reconnect = false;
        /// <summary>
        /// Receives the results of the DNS-leak protect and unprotect calls.
        /// </summary>
        bool TmpRes = false;
        /// <summary>
        /// Gives access to the log writer (wqLG) and the system tools (SysTool). Loaded fetches it
        /// again from the splash window if the constructor left it null.
        /// </summary>
        public AdminTools.VPNAdmin vADMIN;

        /// <summary>
        /// Shared objects are taken from the splash window named Splash1, which must still be open
        /// when this window is built.
        /// </summary>
        public Main()
        {

            // All three lookups share one try. First throws when no Splash window named Splash1 is
            // open, and then vADMIN, CurVer and STC all stay unset.
            try
            {
                vADMIN = (from item in Application.Current.Windows.OfType<Splash>()
                          where item.Name == "Splash1"
                          select item).First().vADMIN;

                CurVer = (from item in Application.Current.Windows.OfType<Splash>()
                          where item.Name == "Splash1"
                          select item).First().CurVer;

                STC = (from item in Application.Current.Windows.OfType<Splash>()
                       where item.Name == "Splash1"
                       select item).First().STC;

            }
            catch (Exception ex1)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "Unable to get File Verssion Info: Main()", ex1.Message, ex1);
            }




            // This lookup has its own try, so a failure here shows a message box but still lets
            // the window be built.
            try
            {
                dtMSavedURLs = (from item in Application.Current.Windows.OfType<Splash>()
                              where item.Name == "Splash1"
                              select item).First().dtMSavedURLs;
            }
            catch (Exception ex1)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "Unable to get dtMSavedURLs Main()", ex1.Message, ex1);
                MessageBox.Show("Unable to create objecct.");
            }

            // InitializeComponent creates the named XAML elements, so it must run before any timer
            // handler can touch a label or button.
            InitializeComponent();
            var backgrounds = new ImageBrush();
            // The 13-second poll starts right away, so ConnectionStatus_Tick can first run before
            // Loaded has finished.
            connectionStatus.Tick += new EventHandler(ConnectionStatus_Tick);
            connectionStatus.Interval = TimeSpan.FromSeconds(13);
            connectionStatus.Start();

            OpenVpnStatus.Tick += new EventHandler(OpenVpnStatus_Tick);
            // RedialCheck is not started here; connect(int) starts it after a failed attempt, and
            // its own tick stops it.
            RedialCheck.Tick += new EventHandler(RedialCheck_Tick);
            RedialCheck.Interval = TimeSpan.FromSeconds(12);

            // Only the handler is attached here. connect(int) sets the 10-second interval and
            // starts the timer on each attempt.
            ConnectionChecker.Tick += new EventHandler(ConnectionChecker_Tick);

            XMLFileName = AppDataFolder + @"\IPList.xml";

            HOSTTimer = new DispatcherTimer();
            HOSTTimer.Interval = TimeSpan.FromSeconds(5);
            HOSTTimer.Tick += timer_Tick;
        }
 
        
        /// <summary>
        /// Polls every 5 seconds until the splash window's URL table exists, then stops.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            // The count is logged before it is raised, so the first tick records 1 and the ready
            // line records the next number.
            vADMIN.wqLG.WriteLog(string.Format("Main-Timer Cnt: {0}", TimerCnt));
            TimerCnt++;

            // First needs the splash window to still be open; the timer stops once its URL table
            // is non-null.
            if ((from item in Application.Current.Windows.OfType<Splash>()
                 where item.Name == "Splash1"
                 select item).First().dtMSavedURLs != null)
            {
                vADMIN.wqLG.WriteLog(string.Format("  ** READY Main-Timer Cnt: {0}", TimerCnt));
                HOSTTimer.Stop();
            }
        }

        /// <summary>
        /// Attached to AppDomain.ProcessExit in Loaded, so a process shutdown still runs the
        /// disconnect teardown.
        /// </summary>
        private void defaultAD_ProcessExit(object sender, EventArgs e)
        {
            try
            {
                
                // onDisconnect is not awaited. Only its part before the first awaited delay
                // (vpn.disconnect, tray icon, DNS-leak unprotect and UI reset) runs before this
                // handler returns.
                onDisconnect();
                

            }
            catch (Exception ex)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "During app exit defaultAD_ProcessExit()", ex.Message, ex);

            }
        }

        /// <summary>
        /// The order matters: the DNS and gateway state is captured before anything connects, and
        /// the update check may hide this window when an update is forced.
        /// </summary>
        public async void Main1_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
               
                // OS details and the DNS-leak state are set up first. Then the system gateway and
                // primary DNS are read and stored in Settings.
                vpn.getOSDetail();
                vpn.unprotectDNSLeak();
                Settings.getGateway();
                Settings.getuserprimarydns();
               
                AppDomain.CurrentDomain.ProcessExit += new EventHandler(defaultAD_ProcessExit);
                // Opening a StreamWriter on a missing path creates a zero-length file; closing it
                // at once leaves only an empty marker. Existing files are left untouched.
                if (!File.Exists(DalriRenLibrary.Storage.UserDataFolder + "DalriRenWireGuardStatusUP.up"))
                {
                    StreamWriter streamWriter2 = new StreamWriter(DalriRenLibrary.Storage.UserDataFolder + "DalriRenWireGuardStatusUP.up");
                    streamWriter2.Close();
                }
                if (!File.Exists(DalriRenLibrary.Storage.UserDataFolder + "DalriRenWireGuardStatusDOWN.down"))
                {
                    StreamWriter streamWriter2 = new StreamWriter(DalriRenLibrary.Storage.UserDataFolder + "DalriRenWireGuardStatusDOWN.down");
                    streamWriter2.Close();
                }


                // The update check is awaited before anything else. After a forced update the
                // window is already hidden, but the rest of Loaded still runs.
                await checkUpdtes();
                if (vADMIN == null)
                {
                    vADMIN = (from item in Application.Current.Windows.OfType<Splash>()
                              where item.Name == "Splash1"
                              select item).First().vADMIN;
                }

                // Begin attaches the RAS watcher handlers so that IKEv2 connects and drops reach
                // onConnected and onDisconnect.
                Begin();

                await Task.Delay(20);
                DefaGWayIP = AdminTools.OSTools.NICGateWay(false);
                
                // With no stored server, the first server for the default protocol is chosen and
                // stored, so later calls to Settings.getServer find it.
                var selectServer = Settings.getServer();
                if (selectServer is null)
                {
                    selectServer = Settings.firstServer(Settings.defaultProtocol);
                    Settings.setServer(selectServer);
                }
                // A server with a null name leaves both label rows unchanged; the empty-label
                // branch below then picks a fallback.
                if (selectServer.name != null)
                {
                    lblSelectedServer.Content = selectServer.server_name;
                    lblSelectedServer2.Content = selectServer.server_name;

                    SelectedServerFlag.Source = new BitmapImage(new Uri(selectServer.flag.Replace("flag", "flag"), UriKind.Relative));
                    SelectedServerFlag2.Source = new BitmapImage(new Uri(selectServer.flag.Replace("flag", "flag"), UriKind.Relative));

                    ConnectedIPLocation = "IP " + selectServer.ip;
                }

                // Fallback when no server name is shown. If no parent server is named "Countries",
                // servers stays empty, First throws, and the outer catch skips the rest of Loaded,
                // including the IP lookup and the ProtoAuto reset.
                if (lblSelectedServer2.Content == "" || lblSelectedServer2.Content == null)
                {
                    List<New_ParentServers> parentServers = new List<New_ParentServers>();
                    List<New_Servers> servers = new List<New_Servers>();
                    parentServers.Clear();
                    servers.Clear();
                    // Each matching parent replaces the list, so with several "Countries" entries
                    // the last one wins.
                    foreach (var parentServer in Settings.getParentServers())
                    {
                        if (parentServer.name == "Countries")
                        {
                            parentServers.Add(parentServer);

                            servers = new List<New_Servers>(parentServer.servers);

                        }
                    }
                    New_Servers s = servers.First();
                    // The first country server becomes the window's binding context and then the
                    // stored selection.
                    DataContext = s;
                    setServer(s);

                }
              
                // Started without await; Loaded goes on while the public IP lookup is still
                // running.
                SetUserCurrentLocationIP();

                // The options log is removed on each launch; a failed delete is logged and shown,
                // and loading continues.
                string StrLogFile = AppDataFolder + @"\FVPN_Optins.LOG";

                try
                {
                    if (File.Exists(StrLogFile))
                    {
                        File.Delete(StrLogFile);
                    }
                }
                catch (Exception eX)
                {
                    AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "Unable to delete file: " + StrLogFile , eX.Message, eX);
                    MessageBox.Show("Unable to delete file:" + StrLogFile);
                }

                fillRichtextbox();
                vADMIN.wqLG.WriteLog("M:Loaded");
                // Every launch resets AUTO mode so that WireGuard is tried first.
                DalriRenLibrary.Properties.Settings.Default.ProtoAuto = "WG";
                DalriRenLibrary.Properties.Settings.Default.Save();
            }
            catch (Exception err)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "Main1_Loaded()", err.Message, err);
            }

        }


        private void myNetworkAvailabilityChangeHandler(object sender,
                                   NetworkAvailabilityEventArgs e)
        {
        }

        /// <summary>
        /// Looks up the public IP only while the link is down; while connected, the labels show the
        /// server instead.
        /// </summary>
        public async void SetUserCurrentLocationIP()
        {
            try
            {


                // The lookup is skipped while connected, because the address would then belong to
                // the VPN server.
                if (!vpn.isConnected())
                {
                    vADMIN.wqLG.WriteLog("H:setip");
                    // The log line records whether the lookup came back null. A null result makes
                    // the next step throw, and the catch below logs it.
                    var ipDetail = await DalriRenLibrary.vpn.getip();


                    vADMIN.wqLG.WriteLog($"  H:vpn.getip={ipDetail is null}");


                    // A null or empty query gives an empty string, so the label shows nothing
                    // instead of null.
                    UserIP = string.IsNullOrEmpty(ipDetail.data.query) ? "" : ipDetail.data.query;
                    UserCountry = ipDetail.data.country;
                    // Builds a pack path from the country code; for example, code "FR" gives
                    // "/DalriRen;component/Assets/flag/FR.png".
                    Userflag = "/DalriRen;component/Assets/flag/" + ipDetail.data.countryCode + ".png";

                    GetUserCurrentLocationIP();

                }

            }
            catch (Exception ex)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "SetUserCurrentLocationIP()", ex.Message, ex);

            }

        }

        /// <summary>
        /// Shows the stored public IP, country and flag in the upper row while the link is down. If
        /// no lookup has succeeded yet, Userflag is null, the Uri constructor throws, and the catch
        /// logs it.
        /// </summary>
        public void GetUserCurrentLocationIP()
        {
            try
            {
                if (!vpn.isConnected())
                {
                    vADMIN.wqLG.WriteLog("H:getip");
                    lblLocation.Content = UserIP;
                    lblSelectedServer.Content = UserCountry;
                    // This uses the same upper-row controls that onConnected later fills from the
                    // lower server row.
                    SelectedServerFlag.Source = new BitmapImage(new Uri(Userflag, UriKind.Relative));

                }
            }
            catch (Exception ex)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "GetUserCurrentLocationIP()", ex.Message, ex);

            }

        }


        /// <summary>
        /// Replaces dtMSavedURLs with an empty table that has the splash table's schema and fills
        /// it from IPList.xml. It returns null when the file is missing or zero-length, and by then
        /// the field already holds the empty clone.
        /// </summary>
        public DataTable LoadSavedURLs_OLD()
        {

            string FileNameFull = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\DalriRen\IPList.xml";

            IsSTAllow = Settings.GetSplitTunnelingON();


            var IDs = WindowsIdentity.GetCurrent().Name;

            MsgStr = "Main.cs(LoadSavedURLs): " + FileNameFull;
            vADMIN.wqLG.WriteLog(MsgStr);

            try
            {
                // Clone copies only the columns and constraints, so rows from the splash table are
                // not carried over.
                dtMSavedURLs = (from item in Application.Current.Windows.OfType<Splash>()
                              where item.Name == "Splash1"
                              select item).First().HF.mTBL.TBL.Clone();
            }
            catch ( Exception e )
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "Unable to get dtMSavedURLs splash clone LoadSavedURLs_OLD()", e.Message, e);
                MessageBox.Show(e.Message.ToString());
            }

            try
            {
                dtMSavedURLs.Rows.Clear();
            }
            catch ( Exception e)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "Unable to clear dtMSavedURLs LoadSavedURLs_OLD()", e.Message, e);
                MessageBox.Show(e.Message.ToString());
            }


            // FileLen stays 0 when the file is missing, so a missing file and an empty file both
            // count as "no list".
            long FileLen = 0;
            if ( File.Exists(FileNameFull))
            {
                FileLen = new FileInfo(FileNameFull).Length;
            }

            if (!File.Exists(FileNameFull) || FileLen == 0)
            {
                vADMIN.wqLG.WriteLog("  M:LoadSavedURLs()->File Not Found: " + FileNameFull);
                return null;
            }
            else
            {
                try
                {
                    // ReadXml loads rows into the existing columns. A read failure is logged and
                    // shown, and the method still returns the table.
                    dtMSavedURLs.ReadXml(FileNameFull);

                    vADMIN.wqLG.WriteLog($" M:LoadSavedURLs(ReadXml), Total Saved Records: {dtMSavedURLs.Rows.Count}");
                }
                catch (Exception err)
                {
                    AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "Unable to read dtMSavedURLs.ReadXml(FileNameFull) LoadSavedURLs_OLD()", err.Message, err);

                    vADMIN.wqLG.WriteLog($"Err-1: LoadSavedURLs(ReadXml): {err.Message}{ln}{ln}{err}");
                    vADMIN.wqLG.LogBugSnag($"Err-1: LoadSavedURLs(ReadXml): {err.Message}; {err}");
                    MessageBox.Show("URL List load error." + err.Message.ToString());
                }


            }

            vADMIN.wqLG.WriteLog($"dtMSavedURLs Rec Count: {dtMSavedURLs.Rows.Count}");


            return dtMSavedURLs;
        }

        public void URL_Add(string IPList, string URL)
        {

            URL_Add(0, "0.0.0.0", URL, "# FVPN 1", $"0.0.0.0 {URL} # FVPN 1", false, false, false);

        }

        /// <summary>
        /// Renames the first row whose URL matches URL_Old; other matches are left unchanged.
        /// </summary>
        public void URL_Edit(string URL_Old, string URL_New)
        {
            DataRow[] dr;
            // Single quotes are doubled so that the URL can be placed in a DataTable filter
            // literal; a null URL is matched as an empty string.
            dr = dtMSavedURLs.Select("URL = '" + (URL_Old ?? "").Replace("'", "''") + "'");

            // Select returns an empty array when nothing matches; in that case no row changes, but
            // the file is still rewritten below.
            if (dr.Count() > 0)
            {
                dr[0]["URL"] = URL_New;
            }
            dtMSavedURLs.WriteXml(XMLFileName);
        }


        /// <summary>
        /// Adds one hosts-style entry with all of its columns. The column names must exist in the
        /// table's schema, or the indexer throws before the row is added.
        /// </summary>
        public void URL_Add(int LineNr, string IPAddr, string URL, string Rem, string RawLine, bool BlankLine, bool HaveIP, bool ViceVersa)
        {

            DataRow dataRow;

            // NewRow only builds a row from the schema; it joins the table at Rows.Add.
            dataRow = dtMSavedURLs.NewRow();

            // LineNr 0 means "append", and the number becomes the row count plus one; for example,
            // with 4 rows the new row gets 5.
            if (LineNr == 0)
            {
                LineNr = dtMSavedURLs.Rows.Count + 1;
            }

            dataRow["LineNr"] = LineNr;
            dataRow["IPAddr"] = IPAddr;
            dataRow["URL"] = URL;
            dataRow["Remarks"] = Rem;
            dataRow["RawLine"] = RawLine;
            dataRow["BlankLine"] = BlankLine;
            dataRow["HaveIP"] = HaveIP;
            dataRow["ViceVersa"] = ViceVersa;


            try
            {
                dtMSavedURLs.Rows.Add(dataRow);
            }
            catch (Exception err)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "URL_Add()", err.Message, err);
                vADMIN.wqLG.WriteLog($"AppendURL: {err}");

            }

            // The file is written even when Add failed, so after every call it matches the table
            // as it stands.
            dtMSavedURLs.WriteXml(XMLFileName);


        }

        /// <summary>
        /// Deleted rows are left out of WriteXml, so the file keeps only the remaining URLs.
        /// </summary>
        public void URL_Remove(string URL)
        {
            string expression = "URL = '" + (URL ?? "").Replace("'", "''") + "'";

            foreach (DataRow item in dtMSavedURLs.Select(expression))
            {
                // Delete on a row that has not been saved since loading marks it Deleted. Delete
                // on a row added in this session removes it at once.
                item.Delete();
            }

            dtMSavedURLs.WriteXml(XMLFileName);
        }


        private void Main1_Activated(object sender, EventArgs e)
        {
            if (vADMIN != null)
            {
                vADMIN.wqLG.WriteLogS("M: Act");
            }

        }

        /// <summary>
        /// Handlers are removed before being added again, so calling this more than once never
        /// causes duplicate events. The dispatcher synchronising object makes RAS events arrive on
        /// the UI thread.
        /// </summary>
        public void Begin()
        {
            vpn.watcher.Connected -= watcherconnected;
            watcherconnected = watcher_Connected;

            vpn.watcher.Connected += watcherconnected;
            vpn.watcher.Disconnected -= watcherdisconnected;
            watcherdisconnected = watcher_Disconnected;

            vpn.watcher.Disconnected += watcherdisconnected;
            vpn.watcher.EnableRaisingEvents = true;
            vpn.watcher.SynchronizingObject = new DispatcherSynchronizingObject(Application.Current.Dispatcher);
        }
        private void Main1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (vADMIN != null)
            {
                vADMIN.wqLG.WriteLogS("M:F19");
            }
            // Detaching the RAS handlers before the window goes away stops watcher events from
            // reaching a closed window.
            vpn.watcher.Connected -= watcherconnected;
            vpn.watcher.Disconnected -= watcherdisconnected;
            // Stops the instance poll and all four shared static timers, so the timers stop for
            // every Main instance.
            connectionStatus.Stop();
            ConnectionChecker.Stop();
            OpenVpnStatus.Stop();
            OpenVpnLogs.Stop();
            RedialCheck.Stop();
        }
        public void Window_Closed(object sender, EventArgs e)
        {
            // Tells the rest of the app that no main window is on screen.
            Settings.MainWindowVisible = false;
        }

        public void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            if (vADMIN != null)
            {
                vADMIN.wqLG.WriteLogS("M: mz");
            }
            this.WindowState = WindowState.Minimized;
        }
        public void btnHideApp_Click(object sender, RoutedEventArgs e)
        {
            if (vADMIN != null)
            {
                vADMIN.wqLG.WriteLogS("M: ha");
            }
            // Hide keeps the window object alive, unlike Close, so its timers and watchers keep
            // running in the background.
            Settings.MainWindowVisible = false;
            this.Hide();
        }

        /// <summary>
        /// Sending a caption hit-test lets the borderless window be dragged by its custom title
        /// bar.
        /// </summary>
        public void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // Mouse capture must be released first, or the system ignores the non-client press
                // that follows.
                ReleaseCapture();
                SendMessage(GetForegroundWindow(), WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
        }

        /// <summary>
        /// Marks the cancel as intentional and clears the fallback counter before tearing down, so
        /// neither a redial nor a protocol switch follows.
        /// </summary>
        public async void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            autoprototime = 0;
            if (vADMIN != null)
            {
                vADMIN.wqLG.WriteLogS("M: B1");
            }
            Settings.IntentionalDisconnect = true;
            try
            {
                // Because IntentionalDisconnect is already true, disconnect runs onDisconnect
                // itself for every protocol, and onDisconnect then skips the redial branch.
                await disconnect();
            }
            catch(Exception err)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "Unable to disconnect btnCancel_Click() ", err.Message, err);
                vADMIN.wqLG.WriteLog("M:Bc: " + err.Message + " ; " + err.ToString());
            }

        }
        public void OpenVpnStatus_Tick(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Scans the OpenVPN log for its completion line. The file is opened with ReadWrite sharing
        /// because OpenVPN still has it open for writing.
        /// </summary>
        public void OpenVPNLogs_Tick(object sender, EventArgs e)
        {
            try
            {
               string FullLogFile = Settings.openvpnLogPath;
                if (!System.IO.File.Exists(FullLogFile))
                {
                   return;
                }

                using (var stream = System.IO.File.Open(FullLogFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    using (var reader = new System.IO.StreamReader(stream))
                    {
                        string line;

                        // The whole log is read again on each tick. Every line that holds the
                        // marker calls onConnected, so a log with several such lines calls it
                        // several times in one tick.
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (line.Contains("Initialization Sequence Completed"))
                            {
                                onConnected();
                                // Stops the library's log timer, so the scan does not repeat after
                                // the tunnel is reported up.
                                vpn.OpenVpnLogs.IsEnabled = false;
                                vpn.OpenVpnLogs.Stop();
                            }
                        }
                    }
                }
            }
            catch (IOException ex)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", " OpenVPNLogs_Tick()", ex.Message, ex);
                vpn.logException(ex);
            }
        }

        /// <summary>
        /// Writes a framed snapshot of the protocol and switch settings to the log, labelled with
        /// the caller's title.
        /// </summary>
        private void LogValues(string Title)
        {
            vADMIN.wqLG.WriteLog("--------------------" + Title + "-----------------------------");
            vADMIN.wqLG.WriteLog($"         Default Protocol: {Protocol()}");
            vADMIN.wqLG.WriteLog($"          Split Tunneling: {Settings.GetSplitTunnelingON()}");
            vADMIN.wqLG.WriteLog($"        Launch at Startup: {AdminTools.OSTools.IsAppLaunchAtStartup()}");
            vADMIN.wqLG.WriteLog($"     Internet Kill Switch: {Settings.getinternetKillSwitch()}");
            vADMIN.wqLG.WriteLog($"     Redial Automatically: {Settings.getredialAutomatically()}");
            vADMIN.wqLG.WriteLog($"Auto Connect after Launch: {Settings.getautoconnect()}");
            vADMIN.wqLG.WriteLog("------------------------------------------------------");

        }

        /// <summary>
        /// Runs once per connect attempt, 10 seconds after connect(int) starts it. If the link is
        /// still down in AUTO mode, it switches between WireGuard and UDP OpenVPN and tries again.
        /// </summary>
        public void ConnectionChecker_Tick(object sender, EventArgs e)
        {
            LogValues("Main-> ConnectionChecker_Tick");

            // When the link is up, the tick only stops the timer.
            if (!vpn.isConnected())
            {
                try
                {
                    // The fallback applies only in AUTO mode and only when no TAP install is in
                    // progress.
                    if (!IsTapInstalling && Settings.defaultProtocol == "AUTO")
                    {
                        autoprototime++;
                        string __protocol = null;
                        int __retry = 1;
                        
                        // Chooses the other protocol: when the last attempt used WG, the next one
                        // uses UDP, and in every other case it uses WG.
                        if (DalriRenLibrary.Properties.Settings.Default.ProtoAuto == "WG")
                        {
                            __protocol = "UDP";
                        }
                        else
                        {
                            __protocol = "WG";
                        }
                        // autoprototime is counted per tick and reset by Cancel, so only the first
                        // check after a user action switches protocols. This stops the fallback
                        // from swapping back and forth forever.
                        if (autoprototime == 1)
                        { 

                            int rtcnt = 0;
                            // __retry starts at 1 and is raised inside the loop, so the body runs
                            // exactly once.
                            while (__retry == 1)
                            {
                                IsChangingProto = true;
                                // disconnect is not awaited. Only its part before the first
                                // awaited delay runs with the old ProtoAuto; the rest continues
                                // after connect below has already started.
                                disconnect();
                                // Saving ProtoAuto first means that Protocol() and connect(int)
                                // see the new protocol on the attempt started next.
                                DalriRenLibrary.Properties.Settings.Default.ProtoAuto = __protocol;
                                DalriRenLibrary.Properties.Settings.Default.Save();

                                var xProt = DalriRenLibrary.Properties.Settings.Default.ProtoAuto;

                                connect();
                                __retry++;

                                rtcnt++;
                            }
                        }
                        // Cleared after every AUTO-mode check, whether or not a switch happened.
                        IsChangingProto = false;
                    }
                    // The cancel button is shown whenever the link is down at check time, in every
                    // protocol mode.
                    btnCancel.Visibility = Visibility.Visible;

                }
                catch (Exception err)
                {
                    AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "Error on changing protocol for auto in ConnectionChecker_Tick()", err.Message, err);
                    vpn.logException(err);
                }
            }
            // The checker is one-shot; connect(int) starts it again on each attempt.
            ConnectionChecker.Stop();


        }
        /// <summary>
        /// Fires every 12 seconds after a failed connect while auto-redial is on. It stops itself
        /// before redialling, so only one redial is ever in flight.
        /// </summary>
        public async void RedialCheck_Tick(object sender, EventArgs e)
        {
            if (vADMIN != null)
            {
                vADMIN.wqLG.WriteLogS("M: F4");
            }
            try
            {
                // Clears the flag so that a later failure of the redial itself can still restart
                // this timer.
                Settings.IntentionalConnect = false;
                // Nothing is redialled while the connectivity test fails; the timer keeps ticking
                // until a test passes.
                if (await DalriRenLibrary.vpn.IsInternetAvailable(false, this) == true)
                {
                    // A redial happens only when auto-redial is on and the last disconnect was not
                    // the user's own.
                    if ( Settings.getredialAutomatically() == true && Settings.IntentionalDisconnect == false)
                    {
                        if (!vpn.isConnected())
                        {
                            // Stopping the timer and clearing reconnect before connect means a
                            // success leaves nothing pending, and a new failure can start the
                            // timer again.
                            RedialCheck.Stop();
                            reconnect = false;
                            connect();
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "RedialCheck_Tick()", ex.Message, ex);
            }
        }
        /// <summary>
        /// Polls connectivity every 13 seconds for as long as the window lives. A drop that the
        /// user did not request is handled as a disconnect, so the redial or kill-switch logic
        /// runs.
        /// </summary>
        public async void  ConnectionStatus_Tick(object sender, EventArgs e)
        {
            try
            {
                // Runs on every tick, whether or not a VPN is up, so the warning also shows while
                // disconnected.
                if ((await DalriRenLibrary.vpn.IsInternetAvailable(false, this)) == false)
                {
                    MessagePopup.Visibility = Visibility.Visible;
                    MessagePopupLabel.Content = "Cannot detect internet connection. VPN may be unavailable.";
                    if (vpn.isConnected())
                    {
                        if (Settings.IntentionalDisconnect is false)
                        {
                            // When the link is still marked as connected, the drop goes through
                            // the full teardown, and the tick ends there.
                            onDisconnect();
                            return;
                        }
                    }
                }
                else
                {
                    // The warning is cleared as soon as a test passes.
                    MessagePopup.Visibility = Visibility.Hidden;
                    MessagePopupLabel.Content = "";
                }
            }
            catch (Exception ex)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "ConnectionStatus_Tick()", ex.Message, ex);
            }
        }


        /// <summary>
        /// Entry point for connecting. OpenVPN protocols need the TAP driver, so it is installed
        /// first when missing; free accounts (product_id 0) get the upgrade prompt instead of a
        /// connection.
        /// </summary>
        public async void connect()
        {
            // The driver check runs before the account check, so it also runs for free accounts.
            TmpChk = vADMIN.SysTool.isTapDriverInstalled();
            try
            {

                if (Settings.product_id != 0)
                {
                    if (TmpChk == false && Array.Exists(Settings.openvpnProtocols, p => p == Protocol()))
                    {
                        IsTapInstalling = true;
                        vADMIN.wqLG.WriteLog($"  Installing TAP Driver");
                        // InstallTAPDriver returns "OK" on success; any other reply is logged, and
                        // no connect is made.
                        if ( vADMIN.SysTool.InstallTAPDriver(true) != "OK")
                        {
                            vADMIN.wqLG.WriteLog($"  TAP driver not installed or ERR");
                        }
                        else
                        {
                            if (vADMIN != null)
                            {
                                vADMIN.wqLG.WriteLogS("M:Connecting");
                            }

                            ProgBarUpdate(2);
                            // The short delay lets the arc repaint before connect(int) starts its
                            // own steps.
                            await Task.Delay(10); await connect(0);
                        }
                    }
                    // TmpChk still holds the result from before the install attempt. After a
                    // successful install, this branch therefore logs and returns, and it does not
                    // connect a second time.
                    if (TmpChk == false && Array.Exists(Settings.openvpnProtocols, p => p == Protocol()))
                    {
                        if (TmpChk == false)
                        {
                            IsTapInstalling = false;
                            vADMIN.wqLG.WriteLog(@"  TAP driver not installed or Disabled." + "~" + "Please Enable TAP driver if already installed.");
                            return;
                        }
                    }
                    else
                    {
                        if (vADMIN != null)
                        {
                            vADMIN.wqLG.WriteLogS("M:Connecting");
                        }

                        ProgBarUpdate(2);
                        await Task.Delay(10); await connect(0);
                    }
                }
                else
                {
                    // Started without await; the upgrade form opens once the server reply has
                    // arrived.
                    checkUpgrade("free");
                }
            }
            catch (Exception ex)
            {

                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "connect()", ex.Message, ex);
            }
        }

        /// <summary>
        /// Performs one connect attempt and moves the progress arc through fixed steps. The short
        /// delays give the UI thread a chance to repaint between the steps. The method returns
        /// before the tunnel is up; completion is signalled by onConnected through the log, the
        /// marker file or the RAS watcher.
        /// </summary>
        public async Task<bool> connect(int wait)
        {
            // Shows the spinner and the cancel button, and makes the arc visible for the steps
            // that follow.
            loadinggif(true);
            ARC1.Visibility = Visibility.Visible;

            ProgBarUpdate(5);
            await Task.Delay(10);

            try
            {
                // For WireGuard the peer key and DNS must be set before vpn.connect runs, and the
                // up-file watcher must be armed so that completion is detected.
                if (Settings.defaultProtocol == "WG" || (Settings.defaultProtocol == "AUTO" && DalriRenLibrary.Properties.Settings.Default.ProtoAuto == "WG" && Settings.enableprotocols.Contains("WG"))) 
                {
                    // The peer key and DNS come from the stored selection; with no stored server
                    // they keep their earlier values.
                    New_Servers secondServer = Settings.getServer();
                    if (secondServer != null)
                    {
                        vpn.wgPeerkey = secondServer.wg_key;
                        vpn.wgPeerdns = secondServer.dns;
                    }


                    // Each attempt creates a new up-file watcher and stores it in
                    // fileSystemWatcherUP in place of the earlier one.
                    CreateWireGuardWatcherUP(DalriRenLibrary.Storage.UserDataFolder);
                }
            }
            catch (Exception err)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "Unable to set wireguard keys and file in connect(int wait)", err.Message, err);
            }

            // The DNS-leak block is lifted before the tunnel starts; onConnected turns it on again
            // only for IKEv2.
            TmpRes = vpn.unprotectDNSLeak();
            // Arms the one-shot fallback check for this attempt; see ConnectionChecker_Tick.
            ConnectionChecker.Interval = TimeSpan.FromSeconds(10);
            ConnectionChecker.Start();

            ProgBarUpdate(10);
            await Task.Delay(10);

            try
            {
                Settings.openVPN();
                IsTapInstalling = false;


                (new System.Threading.Thread(async () =>
                {
                    if (await vpn.IsInternetAvailable(wait, false, this) == false)
                    {
                        if (Settings.getredialAutomatically() == true && Settings.IntentionalConnect == false)
                        {
                            RedialCheck.Start();
                        }
                    }
                })).Start();

                ProgBarUpdate(25);
                await Task.Delay(10);

            }
            catch (Exception err)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "Unable to Settings.openVPN() in connect(int wait)", err.Message, err);
            }

            // Any new attempt ends an earlier user disconnect, so a drop after this point counts
            // as unintentional.
            Settings.IntentionalDisconnect = false;

            ProgBarUpdate(55);
            await Task.Delay(10);

            // A failure to set the label text is ignored, so it cannot stop the connect.
            try { ServerConnectInActiveLabel.Content = "Connecting.."; } catch { };

            ProgBarUpdate(65);
            await Task.Delay(10);

            // With split tunnelling on, the saved URL list is pushed to the hosts file before the
            // tunnel is started.
            if (Settings.GetSplitTunnelingON() == true)
            {
                try
                {
                    Settings.LOG_ServiceStatus("M:LoadSavedURLs");
                    Settings.client.LoadSavedURLs();
                    Settings.client.HostFile_AddSavedURLs();

                }
                catch (Exception ex1)
                {
                    vADMIN.wqLG.WriteLog("M:LoadSavedURLs ERR: " + ex1.Message);
                }
            }

            ProgBarUpdate(85);
            await Task.Delay(10);

            (new System.Threading.Thread(() =>
            {
                    try
                {
                // OpenVPNLogs_Tick is passed in as the log callback, so the OpenVPN path reports
                // completion by scanning its log.
                vpn.connect(OpenVPNLogs_Tick);
                
                }
                catch (Exception ex)
                {
                    AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "Unable to vpn.connect(OpenVPNLogs_Tick) in connect(int wait)", ex.Message, ex);
                    vpn.logException(ex);
                }
            })).Start();


            ProgBarUpdate(95);
            await Task.Delay(10);



            // The result is true whenever the method completes, whatever happened in its caught
            // steps.
            return true;
        }

        /// <summary>
        /// Gives the protocol actually in use. In AUTO mode this is the one last chosen by the
        /// fallback, which Loaded resets to WG.
        /// </summary>
        public string Protocol()
        {
            string _protocol;

            if (Settings.defaultProtocol == "AUTO")
            {
                // Example: with defaultProtocol "AUTO" and ProtoAuto "UDP" this gives "UDP"; with
                // defaultProtocol "TCP" it gives "TCP".
                _protocol = DalriRenLibrary.Properties.Settings.Default.ProtoAuto;
            }
            else
            {
                _protocol = Settings.defaultProtocol;
            }

            return _protocol;
        }
        /// <summary>
        /// Hold the current marker-file watchers; each create call replaces the field with a new
        /// watcher.
        /// </summary>
        private FileSystemWatcher fileSystemWatcherUP;
        private FileSystemWatcher fileSystemWatcherDOWN;

        /// <summary>
        /// WireGuard state changes are signalled by writes to marker files in the user data folder.
        /// Loaded creates empty .up and .down files so they exist before anything watches them.
        /// </summary>
        private void CreateWireGuardWatcherUP(string path)
        {
            try
            {
                // Only last-write changes to *.up files in the given folder are reported, so the
                // marker must already exist and be written to.
                fileSystemWatcherUP = new FileSystemWatcher
                {
                    NotifyFilter = NotifyFilters.LastWrite,
                    Filter = "*.up",
                    Path = path
                };
                fileSystemWatcherUP.Changed += FileSystemWatcherUP_Changed;
                fileSystemWatcherUP.EnableRaisingEvents = true;
            }
            catch (Exception err)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "CreateWireGuardWatcherUP()", err.Message, err);
            }
        }
        /// <summary>
        /// Each watcher is used once: the up event arms the down watcher and then disposes of
        /// itself. onConnected must run on the UI thread because watcher events arrive on a
        /// thread-pool thread.
        /// </summary>
        private void FileSystemWatcherUP_Changed(object sender, FileSystemEventArgs e)
        {
            try
            {
                // Invoke blocks the watcher thread until onConnected has finished on the UI
                // thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    onConnected();
                }));
                // The down watcher is armed only after a successful up event, so a drop is watched
                // for only after a connect has been seen.
                CreateWireGuardWatcherDOWN(Storage.UserDataFolder);
                // Disposing of the up watcher means further writes to the up file no longer call
                // onConnected for this attempt.
                this.fileSystemWatcherUP.Dispose();
            }
            catch (Exception ex)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "FileSystemWatcherUP_Changed()", ex.Message, ex);

                MessageBox.Show(ex.Message);
            }
        }

        private void CreateWireGuardWatcherDOWN(string path)
        {
            try
            {
                // Same settings as the up watcher, but for *.down files.
                fileSystemWatcherDOWN = new FileSystemWatcher
                {
                    NotifyFilter = NotifyFilters.LastWrite,
                    Filter = "*.down",
                    Path = path
                };
                fileSystemWatcherDOWN.Changed += FileSystemWatcherDOWN_Changed;
                fileSystemWatcherDOWN.EnableRaisingEvents = true;
            }
    
            catch (Exception err)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "CreateWireGuardWatcherDOWN()", err.Message, err);
            }
        }
        private void FileSystemWatcherDOWN_Changed(object sender, FileSystemEventArgs e)
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    onDisconnect();
                }));
                // After a drop the down watcher is disposed of; the next connect arms a new up
                // watcher, and that up watcher arms the next down watcher.
                this.fileSystemWatcherDOWN.Dispose();
            }
            catch (Exception ex)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "FileSystemWatcherDOWN_Changed", ex.Message, ex);

                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Finishes a connection, but only if vpn.isConnected confirms it; otherwise only the arc
        /// is completed. It releases the kill-switch block and copies the selected server into the
        /// location display.
        /// </summary>
        public void onConnected()
        {
            // The arc is set to full before the check, so it shows complete even when the link
            // turns out not to be up.
            ProgBarUpdate(100);
           
            if (vADMIN != null)
            {
                vADMIN.wqLG.WriteLogS("M:onConnected");
            }
            // A completion signal without a live connection changes nothing but the arc.
            if (vpn.isConnected())
            {
                try
                {

                    ARC1.Visibility = Visibility.Hidden;
                    // Lifts the kill-switch and TCP/UDP blocks that onDisconnect may have set
                    // earlier.
                    Settings.openInternetKillswitch();
                    Settings.opentcpudp();
                    // The coloured tray icon marks the connected state; onDisconnect swaps in the
                    // gray one.
                    Splash.ni.Icon = Properties.Resources.fav;
                    Splash.ni.Text = "DalriRen - Connected";
                    lblLocation.Content = ConnectedIPLocation;
                    // The upper row takes over the lower row's server name and flag, which replace
                    // the user's own location.
                    lblSelectedServer.Content = lblSelectedServer2.Content;
                    SelectedServerFlag.Source = SelectedServerFlag2.Source;

                    loadinggif(false);

                    toaster("You are connected to DalriRen");

                    try
                    {
                        btnServerConnect.Visibility = Visibility.Hidden;
                        btnServerDisConnect.Visibility = Visibility.Visible;
                        ServerConnectInActiveLabel.Content = "Connected";
                    }
                    catch (Exception ex) { };
                    // Only IKEv2 turns on DNS leak protection at this point.
                    if (Protocol() == "IKEV2")
                    {
                        TmpRes = vpn.protectDNSLeak();
                    }

                    // A null stored server throws here, and the outer catch logs the error and
                    // returns.
                    Settings.setconnectedServerIP(Settings.getServer().ip);
                    if (Settings.openvpnProtocols.Contains(Protocol()))
                    {
                        Settings.setopenvpnConnected(true);
                    }
                    // The flag of the server actually connected overrides the selected server's
                    // flag in both rows.
                    New_Servers selectServer = vpn.getConnectedServer();
                    Settings.setServerConnect();
                    try
                    {
                        if (selectServer.name != null)
                        {
                            SelectedServerFlag.Source = new BitmapImage(new Uri(selectServer.flag, UriKind.Relative));

                            SelectedServerFlag2.Source = new BitmapImage(new Uri(selectServer.flag, UriKind.Relative));
                        }

                    }
                    catch { };


                    // Clears the flag set by BtnServerConnect_Click, marking the connect as
                    // finished.
                    Settings.connecting = false;
                    IsSTAllow = Settings.GetSplitTunnelingON();
                    // With split tunnelling on, a second toast follows the plain connected toast.
                    if (IsSTAllow == true)
                    {
                        toaster("You are connected to DalriRen" + Environment.NewLine + "Split Tunneling is on");
                    }

                }
                catch (Exception ex)
                {
                    AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "onConnected()", ex.Message, ex);
                    return;
                }
            }

            Settings.GetSplitTunnelingON();
        }

        /// <summary>
        /// Fills the upgrade prompt from the server's response. Each feature list must hold at
        /// least four entries, and an unknown type or a null response shows a blank form.
        /// </summary>
        public async void checkUpgrade(string upgradtionType)
        {
            // Only "protocol", "free" and "server" fill the form; the protocol case reads the
            // WireGuard section of the reply.
            New_Upgrade checkupdate = await DalriRenLibrary.vpn.checkUpgrade();


            string lblheading = "";
            string txtblock = "";

            string lbltxtsubheading = "";
            string lbltxt1 = "";
            string lbltxt2 = "";
            string lbltxt3 = "";
            string lbltxt4 = "";

            string weblink = "";

            if (checkupdate != null)
            {

                if (upgradtionType == "protocol")
                {

                    lblheading = checkupdate.data.protocol.wg.title;
                    txtblock = checkupdate.data.protocol.wg.text;
                    lbltxtsubheading = checkupdate.data.protocol.wg.features.title;

                    // Indexes 0 to 3 are read directly, so a list with fewer than four entries
                    // throws here.
                    lbltxt1 = checkupdate.data.protocol.wg.features.list[0];
                    lbltxt2 = checkupdate.data.protocol.wg.features.list[1];
                    lbltxt3 = checkupdate.data.protocol.wg.features.list[2];
                    lbltxt4 = checkupdate.data.protocol.wg.features.list[3];

                    weblink = checkupdate.data.protocol.wg.url;
                }
                else if (upgradtionType == "free")
                {
                    lblheading = checkupdate.data.free.title;
                    txtblock = checkupdate.data.free.text;
                    lbltxtsubheading = checkupdate.data.free.features.title;

                    lbltxt1 = checkupdate.data.free.features.list[0];
                    lbltxt2 = checkupdate.data.free.features.list[1];
                    lbltxt3 = checkupdate.data.free.features.list[2];
                    lbltxt4 = checkupdate.data.free.features.list[3];

                    weblink = checkupdate.data.free.url;
                }
                else if (upgradtionType == "server")
                {
                    lblheading = checkupdate.data.server.title;
                    txtblock = checkupdate.data.server.text;
                    lbltxtsubheading = checkupdate.data.server.features.title;

                    lbltxt1 = checkupdate.data.server.features.list[0];
                    lbltxt2 = checkupdate.data.server.features.list[1];
                    lbltxt3 = checkupdate.data.server.features.list[2];
                    lbltxt4 = checkupdate.data.server.features.list[3];

                    weblink = checkupdate.data.server.url;
                }
            }


            // Every field stays empty when the reply is null or the type is unknown. The fifth
            // line is always passed as null.
            showpackageform(lblheading, txtblock, lbltxtsubheading, lbltxt1, lbltxt2, lbltxt3, lbltxt4, null, weblink);


        }
        public void showpackageform(string lblheading, string txtblock, string lbltxtsubheading, string lbltxt1, string lbltxt2, string lbltxt3, string lbltxt4,string lbltxt5, string weblink)
        {
            // The flag stops a second upgrade window from opening while one is shown.
            if (!Settings.UpgradeFormOpen)
            {


                // A new notification window is built and filled on each call while no upgrade form
                // is open.
                Screens.Pages.UserPackageNotification forceupdate = new Screens.Pages.UserPackageNotification();


                forceupdate.lbltxtheading.Content = lblheading;

                forceupdate.txtblock.Text = txtblock;
                forceupdate.lbltxtsubheading.Content = lbltxtsubheading;

                forceupdate.lbltxt1.Content = lbltxt1;
                forceupdate.lbltxt2.Content = lbltxt2;
                forceupdate.lbltxt3.Content = lbltxt3;
                forceupdate.lbltxt4.Content = lbltxt4;
                forceupdate.lbltxt5.Content = lbltxt5;

                forceupdate.weblink = weblink;




                forceupdate.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                forceupdate.Owner = this;
                // This later setting overrides CenterOwner, so the form opens centred on the
                // screen.
                forceupdate.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                forceupdate.Show();
                // The flag is set only after Show, and nothing in this method clears it.
                Settings.UpgradeFormOpen = true;
            }
        }
        /// <summary>
        /// Tears down the connection state shown in the window and then either redials or applies
        /// the kill switch. This is reached from the user's disconnect, from a RAS watcher event,
        /// from the WireGuard down marker file, from the connectivity timer and at process exit, so
        /// it must tolerate being called when nothing is connected.
        /// </summary>
        public async Task<bool> onDisconnect()
        {
            // WireGuard and the OpenVPN protocols are stopped here. IKEv2 is not stopped here
            // because its RAS watcher drives this method after the link has already dropped.
            if (Protocol() == "TCP" || Protocol() == "UDP" || Protocol() == "WG")
            {
                // The tunnel stop is sent before any UI change, so the UI then shows the state
                // after the stop.
                vpn.disconnect();
            }
            if (vADMIN != null)
            {
                vADMIN.wqLG.WriteLogS("M:onDisconnect()");
            }
            // The tray icon and its tooltip switch to the disconnected state straight away, before
            // the teardown steps below.
            Splash.ni.Icon = Properties.Resources.fav_gray;
            Splash.ni.Text = "DalriRen - Disconnected";
            toaster("You are disconnected from DalriRen");
            // The DNS-leak block is lifted and the cached network cards are cleared, so the next
            // connect starts from the system's own settings.
            TmpRes = vpn.unprotectDNSLeak();
            Settings.NetworkCards.Clear();
            try
            {
                var ix = ((Main)System.Windows.Window.GetWindow(this)).loading.Visibility;
                
                try
                {
                    
                    loadinggif(false);
                    try
                    {
                        btnServerDisConnect.Visibility = Visibility.Hidden;
                        btnServerConnect.Visibility = Visibility.Visible;
                        ServerConnectInActiveLabel.Content = "Click to Connect";
                       
                     // Brings back the user's own IP, country and flag in the upper row.
                     GetUserCurrentLocationIP();
                    }
                    catch { };

                    Settings.isDNSLeakProtectionEnabled = false;
                    OpenVpnStatus.Stop();

                    Settings.setconnectedServerIP("");
                    if (Settings.openvpnProtocols.Contains(Protocol()))
                    {
                        Settings.setopenvpnConnected(false);
                    }
                    Settings.setServerDisconnect();
                    Settings.disconnecting = false;
                    (new System.Threading.Thread(() =>
                    {
                        vpn.removeEntries(true);
                    })).Start();
                    await Task.Delay(200);

                    if (Settings.defaultProtocol == "TCP" || Settings.defaultProtocol == "UDP")
                    {
                        vpn.disconnect();

                    }
                    // Redial has priority over the kill switch: an explicit reconnect request, or
                    // auto-redial after a drop the user did not ask for, returns here without
                    // touching the firewall state.
                    if (reconnect == true || (Settings.getredialAutomatically() == true && Settings.IntentionalDisconnect == false))
                    {
                        Settings.IntentionalConnect = false;
                        Settings.IntentionalDisconnect = false;
                        reconnect = false;
                        connect();
                        return true;
                    }



                    await Task.Delay(1);
                    // The kill switch is applied only when the link will not come back by itself,
                    // that is when the user disconnected or auto-redial is off. The
                    // iscloseInternet check keeps it from being closed twice and from showing the
                    // dialog twice.
                    if (Settings.IntentionalDisconnect == true || Settings.getredialAutomatically() == false)
                    {
                        // Example: user disconnect with the kill switch on and the internet still
                        // open closes the internet and shows the notice. The same case with the
                        // kill switch off, or with redial off and the kill switch off, reopens the
                        // internet and TCP/UDP.
                        if (Settings.getinternetKillSwitch() == true && Settings.iscloseInternet() == false)
                        {
                            vADMIN.wqLG.WriteLog("M: Closing Internet ****** ");
                            Settings.closeInternet();
                            Settings.closeInternetKillswitch();
                            DalriRen.Screens.Pages.internetkillswitch internetkillswitch = new DalriRen.Screens.Pages.internetkillswitch();
                            internetkillswitch.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            internetkillswitch.Owner = this;
                            // ShowDialog on a hidden owner is avoided; when the main window is
                            // hidden, the notice is shown modeless and centred on the screen
                            // instead.
                            if (this.IsVisible == true)
                            {
                                try
                                {
                                    internetkillswitch.ShowDialog();
                                }
                                catch (Exception)
                                {
                                }
                            }
                            else
                            {
                                internetkillswitch.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                internetkillswitch.Show();
                            }

                        }
                        else
                        {
                            // Kill switch off, or already closed: internet and TCP/UDP are opened.
                            Settings.openInternet();
                            Settings.opentcpudp();
                        }
                    }
                    else
                    {
                        // Not reached while auto-redial is on after an unintentional drop, because
                        // the redial branch above returns first.
                        Settings.openInternet();
                        Settings.opentcpudp();
                    }
                    
                    await vpn.getip();
                }
                catch (Exception ex)
                {
                    AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "onDisconnect()", ex.Message, ex);
                    vpn.logException(ex);
                }
            }
            catch(Exception ex)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "onDisconnect()", ex.Message, ex);
                // If the outer step fails, the intentional flag is cleared so that a later drop
                // counts as unintentional.
                Settings.IntentionalDisconnect = false;
                return true;
            }


            // Reached after the teardown when no redial started, including after an inner failure.
            vADMIN.wqLG.WriteLog("Cleaning 'host' file");
            vADMIN.wqLG.WriteLog("Main, Cleaning 'host' file (start)");
            try
            {
                Settings.LOG_ServiceStatus("M:OnDis");
            }
            catch (Exception ex1)
            {
            }
            vADMIN.wqLG.WriteLog("Main, Cleaning 'host' file (end)");

            return true;
        }


        private bool IsURL_IP(string URL)
        {
            IPAddress ipAdr;
            bool res = IPAddress.TryParse(URL, out ipAdr);
            if (res && ipAdr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Starts the teardown. vpn.disconnect runs on a worker thread, and the UI part follows on
        /// at once without waiting for that thread to finish.
        /// </summary>
        public async Task<bool> disconnect()
        {

            try
            {
                ARC1.Visibility = Visibility.Visible;
                // The arc is reset to empty, and the spinner shows during teardown.
                ARC1.EndAngle = 0;
         
                if (vADMIN != null)
                {
                    vADMIN.wqLG.WriteLogS("M:disconnect()");
                }


                // The service check runs before the tunnel stop, inside the try, so a failure is
                // logged and the disconnect goes on.
                DalriRenLibrary.Library.DalriRen.Administrator.verifyDalriRenService2();

                // Stopping the checker keeps the AUTO fallback from firing in the middle of a
                // teardown.
                ConnectionChecker.Stop();
                loadinggif(true);

                ServerConnectInActiveLabel.Content = "Disconnecting..";

            }
            catch (Exception ex)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", " verifying dalrirenservice in disconnect()", ex.Message, ex);
            }
            // Set before the worker thread starts, so status checks see that a disconnect is
            // already under way; onDisconnect clears it again.
            Settings.disconnecting = true;
            (new System.Threading.Thread(() =>
            {
                try
                {
                    // vpn.disconnect runs on its own thread, so the UI thread is not blocked while
                    // the tunnel stops.
                    vpn.disconnect();
                }
                catch (Exception ex)
                {
                    AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "Unable to vpn.disconnect in disconnect()", ex.Message, ex);
                    vpn.logException(ex);
                }
            })).Start();
            
            // The UI teardown runs here only for OpenVPN protocols or a user-requested disconnect.
            // Otherwise it is left to the RAS watcher or the WireGuard down file, so it does not
            // run twice.
            if (Settings.openvpnProtocols.Contains(Protocol()) || Settings.IntentionalDisconnect)
            {
               
                    await onDisconnect();
            
            }
            return true;
        }

        /// <summary>
        /// Sets reconnect first, so that when a live connection is torn down, onDisconnect redials
        /// onto the newly selected server.
        /// </summary>
        public async void reConnect(New_Servers server)
        {

            if (vADMIN != null)
            {
                vADMIN.wqLG.WriteLogS("M: F11");
            }
            try
            {
                // reconnect is set before anything else, so both the direct connect below and the
                // redial in onDisconnect see it.
                reconnect = true;
                
                // When the link is down the condition is always true, because reconnect was just
                // set; the flag is cleared and a connect starts at once.
                if (!vpn.isConnected())
                {
                    if (reconnect == true || Settings.getredialAutomatically() == true)
                    {
                        reconnect = false;
                        connect();
                    }
                }
                else
                {
                    // When connected, the teardown runs first; a redial, if onDisconnect starts
                    // one, comes from there.
                    await disconnect();
                }
                // setServer runs after connect has reached its first await, so connect(int) reads
                // the newly stored server when it calls Settings.getServer.
                setServer(server);
            }
            catch (Exception ex)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "reConnect", ex.Message, ex);
            }
        }

        public void watcher_Connected(object sender, DotRas.RasConnectionEventArgs e)
        {
            if (vADMIN != null)
            {
                vADMIN.wqLG.WriteLogS("M: F12");
            }
            // The RAS watcher's dispatcher synchronising object means this already runs on the UI
            // thread.
            onConnected();
        }

        public void fillRichtextbox()
        {
            
        }
        /// <summary>
        /// Only drops of this app's own RAS entry that the user did not request are handled; other
        /// dial-up connections are ignored.
        /// </summary>
        public async void watcher_Disconnected(object sender, DotRas.RasConnectionEventArgs e)
        {
            if (vADMIN != null)
            {
                vADMIN.wqLG.WriteLogS("M:watcher_Disconnected");
            }
            // Example: an entry named "X-appName-1" matches when Settings.appName is "appName";
            // other entries are ignored.
            if (Settings.IntentionalDisconnect == false && e.Connection.EntryName.Contains(Settings.appName) )
            {
                await onDisconnect();
            }
        }
        public async void CheckOpenVPNStatus()
        {
        }



        /// <summary>
        /// A forced update hides the main window and shows only the update screen.
        /// </summary>
        private async Task checkUpdtes()
        {
            // The running assembly's version is the one compared with the server.
            Version curVersion = Assembly.GetExecutingAssembly().GetName().Version;

            // True means a forced update; otherwise the normal update check runs with the "Common"
            // type.
            bool forceorNormalupdate = await Settings.checkforceornormalupdate(curVersion);

            if (!forceorNormalupdate)
            {
                await Settings.checkupdates(curVersion, "Common");
            }
            else
            {
                // The window is only hidden, not closed, so its timers keep running behind the
                // update screen.
                this.Hide();
                Screens.Pages.ForceUpdate forceUpdates = new Screens.Pages.ForceUpdate();
                forceUpdates.lbltxtheading.Text = Settings.ForceUpdateText;
                forceUpdates.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                forceUpdates.Show();
            }
        }

        private void SettingsBtn_Click(object sender, RoutedEventArgs e)
        {
            vADMIN.wqLG.WriteLog("H:BtnSettings");

            LogValues("Home Page (Settings)");
            // One icon is switched on and the other two off. The content frame is then found
            // through the window named Main1, so the lookup needs that window to exist.
            settingsicons.Source = new BitmapImage(new Uri("/DalriRen;component/Assets/new-settingsOn.png", UriKind.Relative));
            accountsicons.Source = new BitmapImage(new Uri("/DalriRen;component/Assets/new-accountOff.png", UriKind.Relative));
            homeicons.Source = new BitmapImage(new Uri("/DalriRen;component/Assets/new-homeOff.png", UriKind.Relative));
            (from w in Application.Current.Windows.OfType<Main>() where w.Name.Equals("Main1") select w).First().ContentFrame.Source = new Uri("Pages/OptionsST.xaml", UriKind.Relative);
        }
        public void loadinggif(bool visibility)
        {
            MsgStr = $"DalriRen\\Screens\\Main.cs(loadinggif): {visibility}";
            if (vADMIN != null)
            {
                vADMIN.wqLG.WriteLog(MsgStr);
            }

            try
            {

                btnCancel.Visibility = Visibility.Hidden;

                // The cancel button and the spinner share one visibility, so cancel is offered
                // only while something is in progress.
                btnCancel.Visibility = visibility ? Visibility.Visible : Visibility.Hidden;
                loading.Visibility = visibility ? Visibility.Visible : Visibility.Hidden;

            }
            catch (Exception err)
            {
                MsgStr = $"   ERR: DalriRen\\Screens\\Main.cs(loadinggif): " + err.Message + $"{ln}" + err.ToString();
                if (vADMIN != null)
                {
                    vADMIN.wqLG.WriteLog(MsgStr);
                }
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "loadinggif()", err.Message, err);
                vpn.logException(err);
            }
        }
        public static void toaster(string message)
        {
            // Each call creates and shows a separate toast window.
            toast toaster = new toast(message);
            toaster.Show();
        }
        /// <summary>
        /// Updates the stored selection and the lower server row only; the upper labels follow on
        /// connect.
        /// </summary>
        public void setServer(New_Servers server)
        {
            // A null server is logged and ignored, and the current selection stays.
            if (server == null)
            {
                vADMIN.wqLG.WriteLog("H:setServer(), Server is NULL");
                return;
            }

            try
            {
                vADMIN.wqLG.WriteLogS("M: setServer(" + server.name + ")");

                // The selection is stored before any UI update, so it is kept even if building the
                // flag image fails.
                Settings.setServer(server);

                string serverFlag = server.flag.Replace("flag", "flag");

                ConnectedIPLocation = "IP " + server.ip;


                lblSelectedServer2.Content = server.server_name;

                // Only the lower row changes here; onConnected copies it into the upper row.
                SelectedServerFlag2.Source = new BitmapImage(new Uri(serverFlag, UriKind.Relative));

            }
            catch (Exception ex)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "setServer()", ex.Message, ex);
                MsgStr = "H:setServer() ERR: " + ex.Message + $"{ln}" + ex.ToString();
                vADMIN.wqLG.WriteLog(MsgStr);
            }

           
        }
        private void btnServerDisConnect_Click(object sender, RoutedEventArgs e)
        {
            vADMIN.wqLG.WriteLog("Home.cs->btnServerDisConnect_Click");
            LogValues("btnServerDisConnect_Click");
            // Marked intentional before disconnect, so onDisconnect runs for every protocol and
            // follows the kill-switch branch instead of redialling.
            Settings.IntentionalDisconnect = true;
            // Started without await; the click handler returns while the teardown runs on.
            disconnect();
        }
        /// <summary>
        /// A live connection is torn down first as an intentional disconnect; then a user-initiated
        /// connect starts.
        /// </summary>
        private async void BtnServerConnect_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // An empty lower label means no server has been chosen, and no connect is
                // attempted.
                if (lblSelectedServer2.Content == "")
                {
                    System.Windows.MessageBox.Show("Server is not selected, kindly select server to connect");
                    return;
                }

                vADMIN.wqLG.WriteLog("H:Connect");
                Settings.GetSplitTunnelingON();

                // The driver state is only logged here; connect() runs the check again itself.
                Boolean tapInstalled = vADMIN.SysTool.isTapDriverInstalled();
                vADMIN.wqLG.WriteLogS($"H:TAB:{tapInstalled}");

                TmpChk = vpn.isConnected();
                vADMIN.wqLG.WriteLog($"H:IsConnected: {TmpChk}");

                // An existing link is torn down as an intentional disconnect before the new
                // connect starts.
                if (TmpChk == true)
                {
                    Settings.IntentionalDisconnect = true;
                    await disconnect();
                }
                
                // connecting marks a user-started connect in progress; onConnected clears it.
                Settings.connecting = true;
                // IntentionalConnect keeps connect(int)'s failed-connectivity check from starting
                // RedialCheck for this attempt.
                Settings.IntentionalConnect = true;
                connect();
                await Task.Delay(100);
            }
            catch (Exception ex1)
            {
            }
        }

        private void ServerConnectInActiveImage_MouseEnter(object sender, MouseEventArgs e)
        {
        }
        private async void HomeBtn_Click(object sender, RoutedEventArgs e)
        {
            vADMIN.wqLG.WriteLog("H:BtnHome");
            LogValues("Home Page (Settings)");
            settingsicons.Source = new BitmapImage(new Uri("/DalriRen;component/Assets/new-settingsOff.png", UriKind.Relative));
            accountsicons.Source = new BitmapImage(new Uri("/DalriRen;component/Assets/new-accountOff.png", UriKind.Relative));
            homeicons.Source = new BitmapImage(new Uri("/DalriRen;component/Assets/new-homeOn.png", UriKind.Relative));
            (from w in Application.Current.Windows.OfType<Main>() where w.Name.Equals("Main1") select w).First().ContentFrame.Source = new Uri("Pages/Home.xaml", UriKind.Relative);

            // Going home also runs the update check again, so a forced update can hide the window
            // from here.
            await checkUpdtes();
        }
        private void ProgBarUpdate(int pbValue)
        {
            // Maps a 0–100 progress value onto the arc's end angle in degrees; for example 25
            // gives 90 and 100 gives a full 360 circle.
            ARC1.EndAngle = (pbValue * 3.6);
        }
        private void AccountsBtn_Click(object sender, RoutedEventArgs e)
        {
            vADMIN.wqLG.WriteLog("H:AccountSettings");
            LogValues("Home Page (Accounts)");
            settingsicons.Source = new BitmapImage(new Uri("/DalriRen;component/Assets/new-settingsOff.png", UriKind.Relative));
            accountsicons.Source = new BitmapImage(new Uri("/DalriRen;component/Assets/new-accountOn.png", UriKind.Relative));
            homeicons.Source = new BitmapImage(new Uri("/DalriRen;component/Assets/new-homeOff.png", UriKind.Relative));
            (from w in Application.Current.Windows.OfType<Main>() where w.Name.Equals("Main1") select w).First().ContentFrame.Source = new Uri("Pages/AccountsPage.xaml", UriKind.Relative);
        }
        private void TakeHomeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same as HomeBtn_Click, but without the log lines or the update check.
            settingsicons.Source = new BitmapImage(new Uri("/DalriRen;component/Assets/new-settingsOff.png", UriKind.Relative));
            accountsicons.Source = new BitmapImage(new Uri("/DalriRen;component/Assets/new-accountOff.png", UriKind.Relative));
            homeicons.Source = new BitmapImage(new Uri("/DalriRen;component/Assets/new-homeOn.png", UriKind.Relative));
            (from w in Application.Current.Windows.OfType<Main>() where w.Name.Equals("Main1") select w).First().ContentFrame.Source = new Uri("Pages/Home.xaml", UriKind.Relative);
        }

        private void btnFastestServer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // First throws when no fastest server matches the selected protocol; the catch
                // below logs it.
                var selectserver = Settings.getFastestServers().Where(u => u.protocol == Settings.SelectedProtocol).First();
                // The fastest server is stored through setFastestServer, and the label shows its
                // name field instead of server_name.
                Settings.setFastestServer(selectserver);

                string serverFlag = selectserver.flag.Replace("flag", "flag");

                ConnectedIPLocation = "IP " + selectserver.ip;


                lblSelectedServer2.Content = selectserver.name;

                SelectedServerFlag2.Source = new BitmapImage(new Uri(serverFlag, UriKind.Relative));

            
                // The connect is not marked as user-initiated, so a failed attempt can still start
                // RedialCheck.
                connect();
            }
            catch (Exception ex)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Main.xaml.cs", "I-7", "btnFastestServer_Click()", ex.Message, ex);
                MsgStr = "H:btnFastestServer_Click() ERR: " + ex.Message + $"{ln}" + ex.ToString();
                vADMIN.wqLG.WriteLog(MsgStr);
            }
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

        public void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        public async void fetchservers()
        {
            if (vADMIN != null)
            {
                vADMIN.wqLG.WriteLogS("M: F18");
            }
            // Refreshes the server lists held by Settings; the window's labels are not updated
            // here.
            await Settings.updateservers();
        }
    }
}
