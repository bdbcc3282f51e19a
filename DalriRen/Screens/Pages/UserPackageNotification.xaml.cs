/*
 * Upgrade notice window: the upgrade button opens weblink through Process.Start, and cancel clears
 * App.Settings.UpgradeFormOpen before closing.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

using DalriRenLibrary;

using Microsoft.Win32;
using DalriRenModel.ViewModels;
using ToastNotifications.Core;

using System.Windows.Threading;

using System.Media;

namespace DalriRen.Screens.Pages
{
    /// <summary>
    /// Interaction logic for UserPackageNotification.xaml
    /// </summary>
    public partial class UserPackageNotification : Window
    {
        /// <summary>
        /// Whoever opens the window sets this before the upgrade button is clicked.
        /// </summary>
        public string weblink = "";
        public UserPackageNotification()
        {
            InitializeComponent();
        }


        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            App.Settings.UpgradeFormOpen = false;
            Close();

        }

        private void UpgradeBtn_Click(object sender, RoutedEventArgs e)
        { 
            // The window stays open and the flag stays set after launching.
            Process.Start(weblink);
        }
    }
}
