/*
 * Window whose update button passes the running assembly's version and the mode "force" to the
 * shared library's update check, showing any exception from it in a message box.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalriRen.Screens.Pages
{
    /// <summary>
    /// Interaction logic for ForceUpdate.xaml
    /// </summary>
    public partial class ForceUpdate : Window
    {
        public ForceUpdate() => this.InitializeComponent();

        private async System.Threading.Tasks.Task checkUpdtes()
        {
            // The version is read from the executing assembly, so the check is made against this
            // application's own build.
            await DalriRenLibrary.App.Settings.checkupdates(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version, "force");
        }

        /// <summary>
        /// A failed check is shown to the user.
        /// </summary>
        private async void UpDateBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await checkUpdtes();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Unable to check for updates: " + ex.Message);
            }
        }
    }
}
