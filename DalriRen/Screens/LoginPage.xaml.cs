/*
 * A login window that signs the user in and then opens Main. On a login click, btnLogin_Click
 * checks for internet through vpn, reads the email and the password from whichever password box is
 * shown, and authenticates. On success it writes the credentials to a file only the current user
 * can use, stores them in Settings, opens Main and closes itself. Each failure goes through
 * notify, which hides the loading indicator, clears the logged-in flag and shows an error toast
 * anchored to this window. Logging through vADMIN only happens when the parameterless constructor
 * found the splash window's admin object.
 */
using AdminTools;
using DalriRenLibrary;
using DalriRenLibrary.App;
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace DalriRen.Screens
{
    /// <summary>
    /// Interaction logic for LoginPage.xaml
    /// </summary>
    public partial class LoginPage : Window
    {
        /// <summary>
        /// Set only by the parameterless constructor and may stay null, so every use below checks
        /// it before logging.
        /// </summary>
        public VPNAdmin vADMIN;

        public LoginPage()
        {
            try
            {
                // First throws when no open Splash window is named "Splash1"; the exception is
                // swallowed so the window still opens, and the null check below reports the
                // missing tools.
                vADMIN = Application.Current.Windows.OfType<Splash>().First(item => item.Name == "Splash1").vADMIN;
            }
            catch (Exception)
            {

            }
            if (vADMIN == null)
            {
                MessageBox.Show($"Admin tools not loaded", "Login");
            }

            InitializeComponent();
        }

        /// <summary>
        /// Shows the window at once, then shows the message as an error toast. vADMIN is never
        /// looked up here, so this instance writes no log lines.
        /// </summary>
        public LoginPage(string message)
        {
            InitializeComponent();
            this.Show();
            notify(message);
        }

        private async Task checkUpdtes()
        {
        }

        /// <summary>
        /// Sending WM_NCLBUTTONDOWN with HT_CAPTION tells Windows the button went down on a title
        /// bar, which starts a native drag; Window_MouseDown uses this to move the borderless
        /// window.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [DllImportAttribute("user32.dll")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// A new notifier is built on every call. Its toasts sit at the bottom centre of this
        /// window, raised 350 units, and each lasts 3 seconds with at most 5 shown. Every error
        /// path therefore also marks the user as logged out, and any exception while showing the
        /// toast is swallowed.
        /// </summary>
        private void notify(string Message)
        {
            try
            {
                loading.Visibility = Visibility.Hidden;
                var notifier = new ToastNotifications.Notifier(cfg =>
                {
                    cfg.PositionProvider = new ToastNotifications.Position.WindowPositionProvider(
                        parentWindow: this,
                        corner: ToastNotifications.Position.Corner.BottomCenter,
                        offsetX: 0,
                        offsetY: 350);


                    cfg.LifetimeSupervisor = new ToastNotifications.Lifetime
                    .TimeAndCountBasedLifetimeSupervisor(
                        notificationLifetime: TimeSpan.FromSeconds(3),
                        maximumNotificationCount: ToastNotifications.Lifetime.MaximumNotificationCount.FromCount(5));


                    cfg.Dispatcher = Application.Current.Dispatcher;
                });
                ToastNotifications.Core.MessageOptions messageOptions = new ToastNotifications.Core.MessageOptions()
                {
                    FontSize = 12,
                    ShowCloseButton = false,
                    Tag = txtBoxEmail.Text,
                    FreezeOnMouseEnter = true,
                    UnfreezeOnMouseLeave = true,
                };
                Settings.setLoggedin(false);
                notifier.ShowError(Message, settings: messageOptions);
            }
            catch (System.InvalidOperationException)
            {

            }
            catch (System.IO.FileNotFoundException)
            {

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns true for null, empty or whitespace-only text; for example "   " counts as empty.
        /// IsNullOrWhiteSpace alone already covers all three cases.
        /// </summary>
        private bool validateEmpty(string String)
        {
            if (string.IsNullOrEmpty(String) || string.IsNullOrWhiteSpace(String))
                return true;
            else
                return false;
        }
        private async void btnLogin_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // Returns before the loading indicator is shown, so nothing here needs to hide it
                // again.
                var internet = await vpn.IsInternetAvailable(this);
                if (!internet)
                {
                    if (this.vADMIN != null)
                    {
                        vADMIN.wqLG.WriteLogS("Return from Login Page due to No Internet");
                    }
                    return;
                }

                if (this.vADMIN != null)
                {
                    vADMIN.wqLG.WriteLogS("Getting User Credentials");
                }


                loading.Visibility = Visibility.Visible;

                string Email = txtBoxEmail.Text.Trim();
                string Password;

                // Both boxes are kept equal by the change handlers, so reading the visible one
                // gives the same text either way.
                if (txtBoxPassword.Visibility == Visibility.Visible)
                    Password = txtBoxPassword.Password;
                else
                    Password = txtBoxPasswordVisible.Text;

                if (validateEmpty(Email) || validateEmpty(Password))
                {
                    // notify also hides the loading indicator that was shown above.
                    notify("Email & Password Fields are required");
                    return;
                }

                if (this.vADMIN != null)
                {
                    vADMIN.wqLG.WriteLogS("Getting Login Responce");
                }

                var data = await vpn.authenticate(Email, Password);

                // A null response is reported as an unknown email; the response object is built
                // only to carry that message and flag.
                if (data == null)
                {
                    data = new DalriRenLibrary.Library.DalriRen.Responses.New_LoginResponse();
                    data.message = "Email ID not found";
                    data.error = true;
                    notify(data.message);
                    if (this.vADMIN != null)
                    {
                        vADMIN.wqLG.WriteLogS("Email ID not found");
                    }
                    return;
                }

                if (data.error)
                {
                    notify(data.message);
                    return;
                }

                if (chkBoxRememberMe.IsChecked == false)
                {
                    Settings.setRemember(false);
                }
                else
                {
                    Settings.setRemember(true);
                }

                string[] lines = { Email, Password };
                // Overwrites any earlier file with two lines: the email, then the password.
                System.IO.File.WriteAllLines(Settings.openvpnaccPath, lines);
                // Only the signed-in user may read the stored credentials.
                var security = new FileSecurity();
                // Inherited entries are turned off and not copied, so the rule added next is the
                // only one on the file; otherwise rules inherited from the folder would still
                // apply.
                security.SetAccessRuleProtection(true, false);
                security.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, AccessControlType.Allow));
                System.IO.File.SetAccessControl(Settings.openvpnaccPath, security);

                Settings.setEmail(Email);
                Settings.setPassword(Password);
                Settings.setLoggedin(true);
                // Assumes data.data.userinfo is present; if it is null, the exception lands in the
                // catch below and its message is shown via notify.
                Settings.setName(data.data.userinfo.FirstName + " " + data.data.userinfo.LastName);
                Settings.setProduct(data.data.product);
                Settings.MainWindowVisible = true;
                VPNAdmin.UserEmailID = Email;

                if (this.vADMIN != null)
                {
                    vADMIN.wqLG.WriteLogS("Getting User Credentials, Completed");
                }

                // Main is shown before this window closes, so an application window stays open
                // throughout the switch.
                var main = new Main();

                main.Show();
                this.Close();
            }
            catch (Exception ex)
            {
                // The location strings identify this handler in the error log; the user then sees
                // the raw exception message as a toast.
                OSTools.LogErrBugSnag($"DalriRen\\Screens\\LoginPage.xaml.cs", "I-7", "btnLogin_Click", ex.Message, ex);
                notify(ex.Message);
            }

        }

        private void btnforgetpassword_Click(object sender, RoutedEventArgs e)
        {
            string target = @"https://provider.example/password/reset";

            // Starting a process with a web address hands it to the shell, which opens it in the
            // default browser.
            System.Diagnostics.Process.Start(target);
        }

        private void signupbtn_Click(object sender, RoutedEventArgs e)
        {


            try
            {
                System.Diagnostics.Process.Start(@"https://provider.example/buy-vpn?device=windows");

            }
            catch (Exception ex)
            {
                // A failed launch is only logged, and only when admin tools were loaded; the user
                // sees nothing.
                if (this.vADMIN != null)
                {
                    vADMIN.wqLG.WriteLogS("signupbtn_Click: " + ex.Message);
                }
            }

        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void btnHideApp_Click(object sender, RoutedEventArgs e)
        {
            // Hides instead of closing, so the window and its field values survive.
            this.Hide();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {

            if (e.ChangedButton == MouseButton.Left)
            {
                // Mouse capture is released first so Windows can take over the drag started by the
                // message below.
                ReleaseCapture();
                // The handle comes from GetForegroundWindow, which is normally this window because
                // it was just clicked.
                LoginPage.SendMessage(GetForegroundWindow(), LoginPage.WM_NCLBUTTONDOWN, LoginPage.HT_CAPTION, 0);
            }

        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();
        private void btnPasswordvisible_Click(object sender, RoutedEventArgs e)
        {
            // Before swapping visibility, the current text is copied into the box about to appear,
            // and the eye icon is updated to match.
            if (txtBoxPassword.Visibility == Visibility.Visible)
            {
                PasswordVisible.Source = new BitmapImage(new Uri("/DalriRen;component/Assets/password-visible.png", UriKind.Relative));

                txtBoxPasswordVisible.Text = txtBoxPassword.Password;
                txtBoxPassword.Visibility = Visibility.Hidden;
                txtBoxPasswordVisible.Visibility = Visibility.Visible;
            }
            else
            {
                PasswordVisible.Source = new BitmapImage(new Uri("/DalriRen;component/Assets/password-hidden.png", UriKind.Relative));

                txtBoxPassword.Password = txtBoxPasswordVisible.Text;
                txtBoxPassword.Visibility = Visibility.Visible;
                txtBoxPasswordVisible.Visibility = Visibility.Hidden;
            }
        }

        private async void Login1_Loaded(object sender, RoutedEventArgs e)
        {
            await checkUpdtes();
        }

        private void txtBoxEmail_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                txtBoxPassword.Focus();
            }
        }

        private void txtBoxPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter in the masked password box runs btnLogin_Click as if the button were
                // clicked.
                this.btnLogin.PerformClick();
            }
        }

        private void txtBoxPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Each box is written only when it differs, so a mirrored change is not written back.
            if (txtBoxPasswordVisible.Text != txtBoxPassword.Password)
                txtBoxPasswordVisible.Text = txtBoxPassword.Password;
        }

        /// <summary>
        /// Mirrors the handler above in the other direction, from the plain box to the masked one.
        /// </summary>
        private void txtBoxPasswordVisible_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtBoxPassword.Password != txtBoxPasswordVisible.Text)
                txtBoxPassword.Password = txtBoxPasswordVisible.Text;


        }
    }

    public static class MyExt
    {
        public static void PerformClick(this Button btn)
        {
            // Raises the same routed Click event a mouse click produces, so every handler attached
            // to the button's Click runs.
            btn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }
    }
}
