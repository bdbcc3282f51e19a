/*
 * Code-behind for a WPF options page that copies stored settings into checkboxes and protocol
 * radio buttons, and writes each toggle back through Settings, the service client, the registry or
 * the split-tunneling controller. It reads the version text and the shared
 * SplitTunnelingController from the window named "Splash1". Protocol and URL changes are forwarded
 * to the window named "Main1". Page_Loaded loads the saved URLs into STC.mTBL and creates one
 * ucURLBox per row, keyed by name in the shared LIST_URLs hashtable. Each box raises myEvent, and
 * EditDelete finds the box by name to delete it, edit it or flip its ViceVersa flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using Microsoft.Win32;
using DalriRen;
using static DalriRenLibrary.vpn;
using DalriRen.UserControls;
using AdminTools;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using static DalriRenLibrary.App;
using static AdminTools.OSTools;
using System.Windows.Threading;
using static AdminTools.VPNAdmin;
using DalriRenLibrary.FVPNService;
using static AdminTools.WQLogging;
using static AdminTools.FileFolderTools;

namespace DalriRen.Screens.Pages
{
    public partial class OptionsST : Page
    {
        /// <summary>
        /// The same Hashtable object as FileFolderTools.LIST_URLs, so boxes stored here are visible
        /// wherever that table is read. Keys are ucURLBox names and values are the boxes.
        /// </summary>
        private readonly Hashtable LIST_URL;
        private readonly VPNAdmin vADMIN;
        private readonly SplitTunnelingController STC;
        /// <summary>
        /// Next suffix used for box names. It starts at the table's count when the page is
        /// constructed. Page_Loaded clears the table but does not reset Cnt, so new names keep
        /// counting upward.
        /// </summary>
        private int Cnt;

        public static DataTable DT_HFC, DT_LatestList;
        public HostFileController HFC;

        private string LogFileName, tdefaultProtocol;
        /// <summary>
        /// Used as the initial value of several flags below: PauseLogWriting starts false, and
        /// ShiftKeyPressed and ForceLogWrite start true.
        /// </summary>
        private static bool MakeLog = true;
        /// <summary>
        /// The t-prefixed fields hold the values read in Page_Loaded. tdefaultProtocol is also
        /// refreshed by setProtocol, and Protocols_Click uses it to re-select the stored protocol.
        /// </summary>
        private bool PauseLogWriting = !MakeLog, SaveSTURLs, SplitTunnelingONStatus, IsSTByPassOn, tisStartup, tgetinternetKillSwitch,
                      tgetredialAutomatically, tgetautoconnect, tIsConnected;
        private string MsgStr = "";
        private string ln = Environment.NewLine;

        public string CurVer = "";

        private bool ShiftKeyPressed = MakeLog, ForceLogWrite = MakeLog;
        /// <summary>
        /// Per-user local application data folder. The log file sits directly inside it.
        /// </summary>
        private string AppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
            + "\\DalriRen";

        /// <summary>
        /// Starts as the entry assembly's file path. The constructor cuts it down to the containing
        /// directory.
        /// </summary>
        private string MyLocPath = System.Reflection.Assembly.GetEntryAssembly().Location;

        private UserControls.ucURLBox URLItem;

        public OptionsST()
        {
            InitializeComponent();
            // Count is taken before Page_Loaded clears the table, so Cnt reflects any entries left
            // by an earlier page instance.
            LIST_URL = AdminTools.FileFolderTools.LIST_URLs;
            Cnt = LIST_URL.Count;
            MyLocPath = Path.GetDirectoryName(MyLocPath);

            // The same log path and folder are passed to VPNAdmin, whose wqLG writer produces
            // every log line on this page.
            LogFileName = AppDataFolder + "\\DalriRen.LOG";
            vADMIN = new VPNAdmin(LogFileName, false, PauseLogWriting, AppDataFolder);
            // First throws InvalidOperationException if no open Splash window is named "Splash1",
            // so that window must exist before this page is built.
            CurVer = Application.Current.Windows.OfType<Splash>().First(item => item.Name == "Splash1").CurVer;

            STC = Application.Current.Windows.OfType<Splash>().First(item => item.Name == "Splash1").STC;

            vADMIN.wqLG.WriteLog("=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-");
            vADMIN.wqLG.WriteLog("STOPg:Loading");
            vADMIN.wqLG.WriteLog("=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-=-");
            // Full path of the system hosts file, built from the System32 directory.
            string ST_FilePath = string.Concat(Environment.SystemDirectory, "\\drivers\\etc\\hosts");

            SaveSTURLs = true;

            Version VER = Assembly.GetExecutingAssembly().GetName().Version;
            this.versionNumber.Content = "v " + VER.ToString();
        }
        /// <summary>
        /// async void handler. The short delay returns control to the dispatcher before the
        /// settings reads run. The rest resumes on the UI thread because await captures its
        /// context.
        /// </summary>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            await Task.Delay(20);

            tisStartup = isStartup();
            // Setting IsChecked raises the control's Checked or Unchecked event when the value
            // changes. If the handlers below are wired to it, loading also rewrites the same
            // setting.
            launchStartup.IsChecked = tisStartup;

            tgetinternetKillSwitch = Settings.getinternetKillSwitch();
            internetKillSwitch.IsChecked = tgetinternetKillSwitch;

            tgetredialAutomatically = Settings.getredialAutomatically();
            redialAutomatically.IsChecked = tgetredialAutomatically;

            tgetautoconnect = Settings.getautoconnect();
            autoconnect.IsChecked = tgetautoconnect;

            tdefaultProtocol = Settings.defaultProtocol;
            // Visibility is set first so that the stored protocol is selected only after the
            // unavailable buttons are hidden. A stored value matching no case leaves the radio
            // buttons as they were.
            VisibleEnableProtocols();

            switch (tdefaultProtocol)
            {
                case "AUTO":
                    switchProtocol(RADAUTO);
                    break;
                case "IKEV2":
                    switchProtocol(IKEV2);
                    break;
                case "TCP":
                    switchProtocol(TCP);
                    break;
                case "UDP":
                    switchProtocol(UDP);
                    break;
                case "WG":
                    switchProtocol(WG);
                    break;
            }

            tIsConnected = DalriRenLibrary.vpn.isConnected();

            Settings.ReCreateService();

            try
            {
                // If loading fails, the error is logged and the page goes on with whatever rows
                // STC.mTBL already holds.
                STC.LoadSavedURLs();
            }
            catch (Exception e1)
            {
                MsgStr = $"OptionsST.cs; dtMSavedURLs creation error {e1.Message}; {ln}{e1}";
                vADMIN.wqLG.WriteLog("ERR: STOPg: STC_LoadSavedURLs");
                OSTools.LogErrBugSnag("Screens\\Pages\\OptionsST.xaml.cs", "I-7", "Unable to create access Page_Loaded()", e1.Message, e1);
            }

            // The table is cleared before rebuilding so that loading the page again does not keep
            // the old boxes. Each row passes LineNo 0, so its name comes from the incremented Cnt.
            LIST_URL.Clear();
            foreach(DataRow row in STC.mTBL.TBL.Rows)
            {
                AddNewItemOnScreen(row["URL"].ToString(), 0);
            }

            await Task.Delay(20);
            LogValues("Options, Start");
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reads live values from Settings and OSTools rather than the cached t-fields, so the log
        /// shows the stored state at the moment of the call.
        /// </summary>
        private void LogValues(string Title)
        {
            vADMIN.wqLG.WriteLog($"--------------------{Title}-----------------------------");
            vADMIN.wqLG.WriteLog($"         Default Protocol: {Settings.defaultProtocol}");
            vADMIN.wqLG.WriteLog($"          Split Tunneling: {Settings.GetSplitTunnelingON()}");
            vADMIN.wqLG.WriteLog($"        Launch at Startup: {OSTools.IsAppLaunchAtStartup()}");
            vADMIN.wqLG.WriteLog($"     Internet Kill Switch: {Settings.getinternetKillSwitch()}");
            vADMIN.wqLG.WriteLog($"     Redial Automatically: {Settings.getredialAutomatically()}");
            vADMIN.wqLG.WriteLog($"Auto Connect after Launch: {Settings.getautoconnect()}");
            vADMIN.wqLG.WriteLog($"------------------------------------------------------");
        }

        /// <summary>
        /// Looks for a value named "DalriRen", while PlaceInStartup writes one named after the
        /// executing assembly. Both must be kept on the same name. A missing Run key makes
        /// OpenSubKey return null, and the exception is caught as false.
        /// </summary>
        public bool isStartup()
        {
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                {
                    if (rk.GetValue("DalriRen") == null)
                        return false;
                    return true;
                }
            }
            catch (Exception E)
            {
                OSTools.LogErrBugSnag("Screens\\Pages\\OptionsST.xaml.cs", "I-7", "Unable to get Registry value isStartup()", E.Message, E);
                return false;
            }
        }
        /// <summary>
        /// Clears all five buttons before checking one, so exactly one ends up checked whatever
        /// group the XAML assigns.
        /// </summary>
        private void switchProtocol(RadioButton protocol)
        {
            RADAUTO.IsChecked = false;
            IKEV2.IsChecked = false;
            TCP.IsChecked = false;
            UDP.IsChecked = false;
            WG.IsChecked = false;
            protocol.IsChecked = true;
        }
        /// <summary>
        /// Reads the label text of the clicked button; the cast throws if its Content is not a
        /// TextBlock. The order is: refuse while connected, map the label to a stored code, send
        /// unlicensed protocols to checkUpgrade, install the TAP driver for OpenVPN, then save the
        /// choice and refresh Main only when it differs from the default.
        /// </summary>
        private void Protocol_Checked(object sender, RoutedEventArgs e)
        {
            string radioButton = (string)((TextBlock)((RadioButton)sender).Content).Text;

            // When connected, the radio button stays checked but nothing is saved. Protocols_Click
            // can later restore the stored choice from tdefaultProtocol.
            if (isConnected())
            {
                try
                {
                    notify("Please disconnect vpn first to change settings.",
                        Application.Current.Windows.OfType<Main>().First(item => item.Name == "Main1"));
                }
                catch (Exception E)
                {
                    MsgStr = $"H:SettingsBtn_Click(vpn.notify()){ln}{E.Message}{ln}{E}";
                    vADMIN.wqLG.WriteLogS(MsgStr);
                    OSTools.LogErrBugSnag("Screens\\Pages\\OptionsST.xaml.cs", "I-7", "vpn is connected Protocol_Checked()", E.Message, E);
                }
                return;
            }

            if (radioButton != "AUTO")
            {
                string radioButtonVal = radioButton;
                if (radioButton == "OpenVPN-TCP" || radioButton == "OpenVPN-UDP")
                {
                    // Removing the first eight characters drops "OpenVPN-", so "OpenVPN-TCP"
                    // becomes "TCP".
                    radioButtonVal = radioButton.Remove(0, 8);
                }
                if (radioButton == "WireGuard")
                {
                    radioButtonVal = "WG";
                }
                var exists = Settings.enableprotocols.Contains(radioButtonVal) ? true : false;
                // A protocol that is not enabled is recorded only as SelectedProtocol and shown
                // through checkUpgrade. The default protocol is left unchanged.
                if (!exists)
                {
                    Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1")).checkUpgrade("protocol");
                    Settings.SelectedProtocol = radioButtonVal;
                    return;
                }
            }

            // The inner if is the whole body of this unbraced if, so the driver check runs only
            // for the two OpenVPN labels.
            if (radioButton == "OpenVPN-TCP" || radioButton == "OpenVPN-UDP")
                if (vADMIN.SysTool.isTapDriverInstalled() == false)
                {
                    vADMIN.wqLG.WriteLog(" protocol checked Installing TAP Driver");
                    if (vADMIN.SysTool.InstallTAPDriver(true) != "OK")
                        vADMIN.wqLG.WriteLog("  TAP driver not installed or ERR");
                }

            // This is a substring test, e.g. "OpenVPN-UDP" contains the stored "UDP", so choosing
            // the current protocol again does nothing; "WireGuard" is stored as "WG".
            if (!radioButton.Contains(Settings.defaultProtocol) && !(radioButton == "WireGuard" && Settings.defaultProtocol == "WG"))
            {
                setProtocol(radioButton);
                Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1")).setServer(Settings.changesetserver());
                Application.Current.Windows.OfType<Main>().First(w => w.Name.Equals("Main1")).fillRichtextbox();
            }
        }

        /// <summary>
        /// Turns a button label into the stored code; for example "OpenVPN-UDP" becomes "UDP". A
        /// label matching no case sends an empty string to Settings.setProtocol. tdefaultProtocol
        /// is reread afterwards so Protocols_Click re-selects the new value.
        /// </summary>
        private void setProtocol(string protocol)
        {
            string set_protocol = "";
            switch (protocol)
            {
                case "AUTO":
                    set_protocol = "AUTO";
                    break;
                case "IKEV2":
                    set_protocol = "IKEV2";
                    break;
                case "OpenVPN-TCP":
                    set_protocol = "TCP";
                    break;
                case "OpenVPN-UDP":
                    set_protocol = "UDP";
                    break;
                case "WireGuard":
                    set_protocol = "WG";
                    break;
            }
            Settings.setProtocol(set_protocol);
            tdefaultProtocol = Settings.defaultProtocol;
        }

        private void launchStartup_Checked(object sender, RoutedEventArgs e)
        {
            // The Run registry value is written before the setting. A registry failure is logged
            // inside PlaceInStartup, and the setting is saved anyway.
            PlaceInStartup(true);
            Settings.setlaunchStartup(true);
        }

        private void launchStartup_Unchecked(object sender, RoutedEventArgs e)
        {
            PlaceInStartup(false);
            Settings.setlaunchStartup(false);
        }

        private void internetKillSwitch_Checked(object sender, RoutedEventArgs e)
        {
            string FWP_Name = "";
            bool FWP_Enabled = false;
            // The setting is stored before the firewall check, so the switch stays on even when
            // the firewall is off.
            Settings.setinternetKillSwitch(true);
            try
            {
                // If the name lookup throws, FWP_Name stays empty and that empty name is passed on
                // to isFirewallEnabled.
                FWP_Name = OSTools.GetActiveFireWallPolicyName();
            }
            catch (Exception e1)
            {
                OSTools.LogErrBugSnag("Screens\\Pages\\OptionsST.xaml.cs", "I-7", "Unable to get Firewall policy name interneKillSwitch()", e1.Message, e1);
            }

            try
            {
                FWP_Enabled = OSTools.isFirewallEnabled(FWP_Name);
            }
            catch (Exception e2)
            {
                OSTools.LogErrBugSnag("Screens\\Pages\\OptionsST.xaml.cs", "I-7", "Unable to check firewall policy is enabled internetKillSwitch()", e2.Message, e2);
            }

            // FWP_Enabled keeps its false start value when the check throws, so a failed check
            // also shows this prompt.
            if (!FWP_Enabled)
                MessageBox.Show("Please turn on '" + FWP_Name + "' Firewall for Kill Switch");
        }

        private void internetKillSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            Settings.setinternetKillSwitch(false);
        }

        private void redialAutomatically_Checked(object sender, RoutedEventArgs e)
        {
            Settings.setredialAutomatically(true);
        }

        private void redialAutomatically_Unchecked(object sender, RoutedEventArgs e)
        {
            Settings.setredialAutomatically(false);
        }

        private void autoconnect_Checked(object sender, RoutedEventArgs e)
        {
            Settings.setautoconnect(true);
        }

        private void disconnectonExit_Checked(object sender, RoutedEventArgs e)
        {
            Settings.setdisconnectonExit(true);
        }

        private void autoconnect_Unchecked(object sender, RoutedEventArgs e)
        {
            Settings.setautoconnect(false);
        }

        private void disconnectonExit_Unchecked(object sender, RoutedEventArgs e)
        {
            Settings.setdisconnectonExit(false);
        }

        /// <summary>
        /// Writes or removes a value under HKCU Run that holds the path of DalriRen.exe in the app
        /// base directory. DeleteValue throws when the value is absent, and that is caught and
        /// logged here.
        /// </summary>
        private void PlaceInStartup(bool isChecked)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                Assembly curAssembly = Assembly.GetExecutingAssembly();
                if (isChecked)
                {
                    // BaseDirectory normally ends with a directory separator, so appending the
                    // file name gives a full path.
                    rk.SetValue(curAssembly.GetName().Name, AppDomain.CurrentDomain.BaseDirectory + "DalriRen.exe");
                }
                else
                {
                    rk.DeleteValue(curAssembly.GetName().Name);
                }
            }
            catch (Exception E)
            {
                OSTools.LogErrBugSnag("Screens\\Pages\\OptionsST.xaml.cs", "I-7", "Unable to read app registry PlaceInStartup()", E.Message, E);
            }
        }

        /// <summary>
        /// RADAUTO is never hidden. The other four start hidden and are shown when their code
        /// appears in availableprotocols. The loop stops at the first unknown entry, so
        /// ["UDP","AUTO","WG"] shows only UDP and AUTO.
        /// </summary>
        public void VisibleEnableProtocols()
        {

            IKEV2.Visibility = Visibility.Hidden;
            UDP.Visibility = Visibility.Hidden;
            TCP.Visibility = Visibility.Hidden;
            WG.Visibility = Visibility.Hidden;

            for (int i = 0; i < Settings.availableprotocols.Length; i++)
            {
                if (Settings.availableprotocols[i] == "IKEV2")
                {
                    IKEV2.Visibility = Visibility.Visible;
                }
                else if (Settings.availableprotocols[i] == "UDP")
                {
                    UDP.Visibility = Visibility.Visible;
                }
                else if (Settings.availableprotocols[i] == "TCP")
                {
                    TCP.Visibility = Visibility.Visible;
                }
                else if (Settings.availableprotocols[i] == "WG")
                {
                    WG.Visibility = Visibility.Visible;
                }
                else
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Re-applies the stored protocol from tdefaultProtocol. This undoes a selection that
        /// Protocol_Checked refused, such as one made while connected or one for a protocol that is
        /// not enabled.
        /// </summary>
        private void Protocols_Click(object sender, RoutedEventArgs e)
        {
            switch (tdefaultProtocol)
            {
                case "AUTO":
                    switchProtocol(RADAUTO);
                    break;
                case "IKEV2":
                    switchProtocol(IKEV2);
                    break;
                case "TCP":
                    switchProtocol(TCP);
                    break;
                case "UDP":
                    switchProtocol(UDP);
                    break;
                case "WG":
                    switchProtocol(WG);
                    break;
            }
        }

        /// <summary>
        /// The flag is saved in Settings and also pushed to the service client, so the local
        /// setting and the service state change together.
        /// </summary>
        private void ChkST_Checked(object sender, RoutedEventArgs e)
        {
            this.SetByPassSize(2);
            SplitTunnelingONStatus = true;
            Settings.SetSplitTunnelingON(SplitTunnelingONStatus);
            Settings.client.SplitTunnelingStatus_SET(SplitTunnelingONStatus);
        }

        private void ChkST_Unchecked(object sender, RoutedEventArgs e)
        {
            this.SetByPassSize(0);
            SplitTunnelingONStatus = false;
            Settings.SetSplitTunnelingON(SplitTunnelingONStatus);
            Settings.client.SplitTunnelingStatus_SET(SplitTunnelingONStatus);
        }

        private void btnSupport_Click(object sender, RoutedEventArgs e)
        {
            // Passing an address string to Process.Start opens it through the shell, normally in
            // the default browser.
            Process.Start("https://api.provider.example//v2/chat");
        }
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://provider.example/faq?device=windows");
        }
        private void btnChangePass_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://provider.example/password/reset");
        }
        private void btnTerms_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://provider.example/terms-of-service?device=windows");
        }
        private void btnShare_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://provider.example");
        }

        /// <summary>
        /// Same pattern as the split-tunneling toggle: save in Settings, then send the flag to the
        /// service client.
        /// </summary>
        private void ChkByPass_Checked(object sender, RoutedEventArgs e)
        {
            IsSTByPassOn = true;
            Settings.SetSTByPass(IsSTByPassOn);
            Settings.client.SplitTunnelingByPassStatus_SET(IsSTByPassOn);
        }

        private void ChkByPass_Unchecked(object sender, RoutedEventArgs e)
        {
            IsSTByPassOn = false;
            Settings.SetSTByPass(IsSTByPassOn);
            Settings.client.SplitTunnelingByPassStatus_SET(IsSTByPassOn);
        }

        private void SetByPassSize(int SizeType)
        {
            
        }

        private void BtnUpDown_Click(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Builds a box and registers it under its name. LineNo 0 takes the next Cnt value; for
        /// example, Cnt 3 becomes 4 and the name "NewUrl_0004". Any other LineNo is used directly.
        /// The indexer replaces an existing entry with the same name, and URLItem is left pointing
        /// at the newest box.
        /// </summary>
        private void AddNewItemOnScreen(string URL, int LineNo)
        {
            vADMIN.wqLG.WriteLog($"  AddNewItemOnScreen({URL}): {LineNo}");

            URLItem = new UserControls.ucURLBox();

            URLItem.wqWidth = 515;
            URLItem.Margin = new Thickness(10, 2, 2, 0);

            if (LineNo == 0)
            {
                Cnt++;
                URLItem.Name = "NewUrl_" + Cnt.ToString("000#");
            }
            else
                URLItem.Name = "NewUrl_" + LineNo.ToString("000#");
            // A null URL is stored as an empty string.
            URLItem.wqURL = URL ?? "";

            // Subscribing here is what lets the box's delete, edit and ViceVersa actions reach
            // EditDelete.
            URLItem.myEvent += EditDelete;
            LIST_URL[URLItem.Name] = URLItem;
        }

        private void AddNewURL(string URL, string urlName, bool OldRes, bool ViceVersa)
        {
            vADMIN.wqLG.WriteLog("Adding URL: " + URL);

            // Item1 is true when the service reports the URL already in the hosts file. In that
            // case only a log line is written and nothing is added.
            var resp = Settings.client.IsURLAvailableInHost(URL);
            if (resp.Item1)
            {
                vADMIN.wqLG.WriteLog($"    Err: URL Already Exist in Host File: {resp.Item2}");
                return;
            }

            // With OldRes set, no new entry is made. The box currently held in URLItem is
            // re-styled and subscribed to EditDelete again.
            if (OldRes)
            {
                URLItem.wqWidth = 515;
                URLItem.Margin = new Thickness(10, 0, 0, 0);
                URLItem.myEvent += EditDelete;

                return;
            }

            try
            {
                // Main maps the URL to 0.0.0.0. If that call throws, the error is logged and the
                // box is still created below.
                Application.Current.Windows.OfType<Main>().First(item => item.Name == "Main1").URL_Add("0.0.0.0", URL);
                vADMIN.wqLG.WriteLog("URL Added: " + URL);
            }
            catch (Exception E)
            {
                vADMIN.wqLG.WriteLog(E.ToString());
                vADMIN.wqLG.WriteLog(E.Message);
                OSTools.LogErrBugSnag("Screens\\Pages\\OptionsST.xaml.cs", "I-7", "Unable to add url AddNewURL()", E.Message, E);
            }

            AddNewItemOnScreen(URL, 0);
        }

        /// <summary>
        /// Handles myEvent from a box. MyName must be a key in LIST_URL, otherwise a message is
        /// shown and nothing changes. Msg selects the action: "DELETE", "EDIT" or "ViceVersa". Any
        /// other value does nothing.
        /// </summary>
        public void EditDelete(string MyName, string Msg, string URL, bool ViceVersa)
        {
            vADMIN.wqLG.WriteLog($"{Msg}: NAME: {MyName}; URL: {URL}");
            if (!LIST_URL.Contains(MyName))
            {
                MessageBox.Show("URL Object Not Found: " + MyName);
                return;
            }

            switch (Msg)
            {
                case "DELETE":
                    URLItem = (UserControls.ucURLBox)LIST_URL[MyName];
                    // Unsubscribing before removal means the deleted box no longer reaches this
                    // page. The URL passed in the event, not the box's stored wqURL, is the one
                    // removed from STC.
                    URLItem.myEvent -= EditDelete;

                    LIST_URL.Remove(MyName);

                    STC.RemoveURL(URL);
                    break;

                case "EDIT":
                    stAddEditURL p = new stAddEditURL();
                    URLItem = (UserControls.ucURLBox)LIST_URL[MyName];
                    p.BtnAddEditURL.Content = "EDIT";
                    // Res is preset to "*", so only a dialog that sets "CANCEL" stops the edit. An
                    // exception from ShowDialog is ignored and the text box value is still used.
                    p.Res = "*";
                    p.tbURL.Text = URLItem.wqURL;

                    var oldURL = URLItem.wqURL;
                    try
                    {
                        p.ShowDialog();
                    }
                    catch (Exception)
                    { }

                    if (p.Res == "CANCEL")
                    {
                        vADMIN.wqLG.WriteLog("   Cancel Edit");

                        return;
                    }

                    if (!(OSTools.IsValidURL(p.tbURL.Text)))
                    {
                        MessageBox.Show("Invalid URL to Add: " + p.tbURL.Text, "DalriRen");
                        vADMIN.wqLG.WriteLog(" Invalid URL to Add: " + p.tbURL.Text);

                        return;
                    }

                    // The duplicate check is skipped when the text is unchanged, because the box
                    // being edited would otherwise match itself.
                    if (p.tbURL.Text != oldURL && IsDuplicateURL(p.tbURL.Text))
                    {
                        MessageBox.Show("URL Already Exist: " + p.tbURL.Text, "DalriRen");
                        vADMIN.wqLG.WriteLog(" Invalid URL to Add: " + URL);

                        return;
                    }

                    // The box is updated before Main.URL_Edit is called. If URL_Edit fails, the
                    // box already shows the new URL.
                    URLItem.wqURL = p.tbURL.Text;

                    Application.Current.Windows.OfType<Main>().First(item => item.Name == "Main1").URL_Edit(oldURL, p.tbURL.Text);
                    break;

                case "ViceVersa":
                    URLItem = (UserControls.ucURLBox)LIST_URL[MyName];

                    vADMIN.wqLG.WriteLog($"ViceVersa: URL = '{URL}', current: {URLItem.ViceVersa}, New: {ViceVersa}");

                    // Only the box's flag is changed here. No call is made to STC or Main.
                    URLItem.ViceVersa = ViceVersa;
                    break;
            }
        }

        /// <summary>
        /// Opens the dialog in add mode. Unless the result is "CANCEL", the text goes to
        /// STC.URL_Add. A non-empty STC.Msg afterwards means the controller rejected it, and no box
        /// is created.
        /// </summary>
        private void BtnAddEditURL_Click(object sender, RoutedEventArgs e)
        {
            stAddEditURL p = new stAddEditURL();
            p.BtnAddEditURL.Content = "ADD";

            try
            {
                p.ShowDialog();
            }
            catch (Exception)
            { }

            if (p.Res == "CANCEL") { return; }

            STC.URL_Add(p.tbURL.Text);
            if(STC.Msg != "") { return;  }

            AddNewItemOnScreen(p.tbURL.Text, 0);
        }

        private void ChkSaveURLs_Checked(object sender, RoutedEventArgs e)
        {
            Settings.SetSaveSTURLs(true);
        }

        private void ChkSaveURLs_Unchecked(object sender, RoutedEventArgs e)
        {
            Settings.SetSaveSTURLs(false);
        }

        /// <summary>
        /// Compares the URL with every box's wqURL using exact, case-sensitive string equality, so
        /// "Example.com" does not match "example.com". The keys are copied and sorted, which fixes
        /// the scan order. The result is the same in any order.
        /// </summary>
        private bool IsDuplicateURL(string URL)
        {
            string[] KEYS = new string[LIST_URL.Keys.Count];
            int i = 0;

            foreach (string KEY in LIST_URL.Keys)
            {
                KEYS[i] = KEY;
                i++;
            }

            Array.Sort(KEYS, StringComparer.InvariantCulture);

            i = 0;
            foreach (string KEY in KEYS)
            {
                // A local, so the item being edited in URLItem stays the one written to.
                var item = (UserControls.ucURLBox)LIST_URL[KEY];
                if (item.wqURL == URL)
                {
                    return true;
                }
            }

            return false;
        }
    }
    /// <summary>
    /// One-way converter: a value whose ToString is "True" gives the string "Visible", and anything
    /// else gives "Hidden". A null value throws when ToString is called.
    /// </summary>
    public class VisibilityHanler : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value.ToString() == "True")
                return "Visible";
            else
                return "Hidden";
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back is not supported, so bindings using this converter must be one-way.
            throw new NotSupportedException();
        }
    }
}
