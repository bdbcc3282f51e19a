/*
 * Window offering two choices for getting back online, each of which also brings the DalriRen
 * process's main window forward and logs failures instead of letting them escape. Resume runs
 * three library calls and then closes, while reconnect closes at once, shows the loading indicator
 * and opens the VPN before starting a connect on the Main1 window.
 */
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace DalriRen.Screens.Pages
{
    public partial class internetkillswitch : Window
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(System.IntPtr hWnd);
        public internetkillswitch() => this.InitializeComponent();

        public void focuswindow()
        {
            System.Diagnostics.Process[] processesByName = System.Diagnostics.Process.GetProcessesByName("DalriRen");
            // Only the first process found is used, and nothing is done if none is running or it
            // has no main window handle yet.
            if (processesByName.Length == 0 || processesByName[0].MainWindowHandle == System.IntPtr.Zero)
                return;
            internetkillswitch.SetForegroundWindow(processesByName[0].MainWindowHandle);
        }

        /// <summary>resume internet button click</summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.focuswindow();
                DalriRenLibrary.App.Settings.openInternet();
                DalriRenLibrary.App.Settings.openInternetKillswitch();
                DalriRenLibrary.App.Settings.opentcpudp();
                // Close runs last, so if any call above throws, the window stays open and the
                // error is logged.
                this.Close();
            }
            catch (System.Exception ex)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Pages\\internetkillswitch.xaml.cs", "I-7", "resume internet button click", ex.Message, ex, "");
            }
        }

        /// <summary>reconnect vpn click</summary>
        private async void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
                // First throws when no Main window named Main1 is open, and the catch below logs
                // that.
                System.Windows.Application.Current.Windows.OfType<Main>().First<Main>(w => w.Name.Equals("Main1")).loadinggif(true);
                DalriRenLibrary.vpn.unprotectDNSLeak();
                DalriRenLibrary.App.Settings.openVPN();
                focuswindow();
                DalriRenLibrary.App.Settings.connecting = true;
                ((Main)this.Owner).ContentFrame.Source = new System.Uri("Pages/Home.xaml", System.UriKind.Relative);
                DalriRenLibrary.App.Settings.IntentionalConnect = false;
                DalriRenLibrary.App.Settings.skipAuthenticationCheck = true;
                await System.Windows.Application.Current.Windows.OfType<Main>().First<Main>(w => w.Name.Equals("Main1")).connect(2000);
            }
            catch (System.Exception ex)
            {
                AdminTools.OSTools.LogErrBugSnag("DalriRen\\Screens\\Pages\\internetkillswitch.xaml.cs", "I-7", "reconnect vpn click", ex.Message, ex, "");
            }
        }
    }
}
