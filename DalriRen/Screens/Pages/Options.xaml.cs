/*
 * Shows and edits the VPN client's stored preferences, using DalriRenLibrary.App.Settings as the
 * single store. Page_Loaded copies each saved flag into its toggle, selects the radio button for
 * defaultProtocol, and enables the protocol buttons only while vpn.isConnected() is false. Each
 * Checked/Unchecked handler writes one flag back, and a protocol change also resets the server.
 * The launch-at-startup option additionally adds or removes a value under the current user's Run
 * registry key.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace DalriRen.Screens.Pages
{
    public partial class Options : Page
    {
        /// <summary>
        /// The logo URI is built by plain concatenation with UriKind.Absolute, so assetsPath must
        /// be an absolute path ending in a separator or the Uri constructor throws.
        /// </summary>
        public Options()
        {
            InitializeComponent();
            this.logo.Source = new BitmapImage(new Uri(DalriRenLibrary.App.Settings.assetsPath + "logo.png", UriKind.Absolute));
        }
        /// <summary>
        /// Runs on every Loaded event, so the controls are refreshed from Settings each time the
        /// page is shown. Setting IsChecked raises Checked or Unchecked only when the value
        /// actually changes, and any handler wired to that control then writes the same value back.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            DalriRenLibrary.App.Settings.getredialAutomatically();
            this.redialAutomatically.IsChecked = DalriRenLibrary.App.Settings.getredialAutomatically();
            this.autoconnect.IsChecked = DalriRenLibrary.App.Settings.getautoconnect();
            this.launchStartup.IsChecked = DalriRenLibrary.App.Settings.getlaunchStartup();
            this.internetKillSwitch.IsChecked = DalriRenLibrary.App.Settings.getinternetKillSwitch();
            this.disconnectonExit.IsChecked = DalriRenLibrary.App.Settings.getdisconnectonExit();

            // A stored name that matches no case leaves every protocol button in its previous
            // state.
            switch (DalriRenLibrary.App.Settings.defaultProtocol)
            {
                case "PPTP":
                    switchProtocol(this.PPTP);
                    break;
                case "L2TP":
                    switchProtocol(this.L2TP);
                    break;
                case "IKEV2" :
                    switchProtocol(this.IKEV2);
                    break;
                case "TCP":
                    switchProtocol(this.TCP);
                    break;
                case "UDP":
                    switchProtocol(this.UDP);
                    break;
            }

            // Both branches are needed because the page can load again after the connection state
            // has changed since the last load.
            if (DalriRenLibrary.vpn.isConnected())
            {
                this.IKEV2.IsEnabled = false;
                this.TCP.IsEnabled = false;
                this.UDP.IsEnabled = false;
                this.PPTP.IsEnabled = false;
                this.L2TP.IsEnabled = false;
            }
            else
            {
                this.IKEV2.IsEnabled = true;
                this.TCP.IsEnabled = true;
                this.UDP.IsEnabled = true;
                this.PPTP.IsEnabled = true;
                this.L2TP.IsEnabled = true;
            }
        }
        /// <summary>
        /// Gives the five buttons exclusive selection by hand: all are cleared, then only the given
        /// one is checked.
        /// </summary>
        private void switchProtocol(RadioButton protocol)
        {
            this.PPTP.IsChecked = false;
            this.L2TP.IsChecked = false;
            this.IKEV2.IsChecked = false;
            this.TCP.IsChecked = false;
            this.UDP.IsChecked = false;
            protocol.IsChecked = true;
        }

        private void Protocol_Checked(object sender, RoutedEventArgs e)
        {
            // The protocol name is the Text of the TextBlock used as the button's Content. Any
            // other content type makes the cast throw, and the text must match the names in
            // Page_Loaded's switch, such as "L2TP".
            String protocol = ((TextBlock)((RadioButton)sender).Content).Text;
            // Skips the save when Page_Loaded re-checks the already stored protocol.
            if(DalriRenLibrary.App.Settings.defaultProtocol != protocol)
            {
                DalriRenLibrary.App.Settings.setProtocol(protocol);
                // Runs after setProtocol, so firstServer receives whatever defaultProtocol holds
                // once that call has finished.
                DalriRenLibrary.App.Settings.setServer(DalriRenLibrary.App.Settings.firstServer(DalriRenLibrary.App.Settings.defaultProtocol));
            }
        }

        private void launchStartup_Checked(object sender, RoutedEventArgs e)
        {
            this.PlaceInStartup(true);
            DalriRenLibrary.App.Settings.setlaunchStartup(true);
        }

        private void launchStartup_Unchecked(object sender, RoutedEventArgs e)
        {
            this.PlaceInStartup(false);
            DalriRenLibrary.App.Settings.setlaunchStartup(false);
        }

        private void internetKillSwitch_Checked(object sender, RoutedEventArgs e)
        {
            DalriRenLibrary.App.Settings.setinternetKillSwitch(true);
        }

        private void internetKillSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            DalriRenLibrary.App.Settings.setinternetKillSwitch(false);
        }

        private void redialAutomatically_Checked(object sender, RoutedEventArgs e)
        {
            DalriRenLibrary.App.Settings.setredialAutomatically(true);
        }

        private void redialAutomatically_Unchecked(object sender, RoutedEventArgs e)
        {
            DalriRenLibrary.App.Settings.setredialAutomatically(false);
        }

        private void autoconnect_Checked(object sender, RoutedEventArgs e)
        {
            DalriRenLibrary.App.Settings.setautoconnect(true);
        }

        private void autoconnect_Unchecked(object sender, RoutedEventArgs e)
        {
            DalriRenLibrary.App.Settings.setautoconnect(false);
        }

        private void disconnectonExit_Checked(object sender, RoutedEventArgs e)
        {
            DalriRenLibrary.App.Settings.setdisconnectonExit(true);
        }

        private void disconnectonExit_Unchecked(object sender, RoutedEventArgs e)
        {
            DalriRenLibrary.App.Settings.setdisconnectonExit(false);
        }
        /// <summary>
        /// The value is named after the executing assembly's simple name. Its data is the quoted
        /// path to Launch.exe in the base directory, and the quotes keep a path with spaces as one
        /// token.
        /// </summary>
        private void PlaceInStartup(bool isChecked)
        {
            try
            {
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
                {
                    Assembly curAssembly = Assembly.GetExecutingAssembly();

                    if (isChecked)
                    {
                        key.SetValue(curAssembly.GetName().Name, "\"" + AppDomain.CurrentDomain.BaseDirectory + "Launch.exe\"");
                    }
                    else
                    {
                        key.DeleteValue(curAssembly.GetName().Name);
                    }
                }
            }
            catch
            {

            }
        }

        private void Protocols_Click(object sender, RoutedEventArgs e)
        {
            DalriRenLibrary.vpn.isConnected();
        }
    }
}
