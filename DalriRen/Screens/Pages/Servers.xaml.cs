/*
 * Page listing servers: on load it makes sure a current server is set, binds the server list for
 * the default protocol as the page DataContext, and shows a location taken from the connected
 * server or from an IP lookup. Confirming a click on a server row stores that server as pending
 * and points the main window's frame at the home page. The favourite button toggles a server's
 * flag, rebinds the list, sends the change through vpn and copies it into the stored server list.
 * The shared favClicked flag lets a favourite click stop the connect prompt.
 */
using DalriRenLibrary;
using DalriRenModel.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DalriRen.Screens.Pages
{
    /// <summary>
    /// Interaction logic for Servers.xaml
    /// </summary>
    public partial class Servers
    {
        /// <summary>
        /// Set true at the start of btnFav_Click, before its first await, so a BtnServer_Click that
        /// runs while the toggle is pending does nothing. Reset once the toggle finishes.
        /// </summary>
        public bool favClicked = false;
        public void listitems()
        {
            List<DalriRenModel.Models.New_Servers> serveritems = new List<DalriRenModel.Models.New_Servers>();

            foreach (var server in App.Settings.getServers(App.Settings.defaultProtocol))
            {
                serveritems.Add(server);
            }

            // Assigning a freshly built list is what refreshes the bound server list, so each call
            // rereads the servers from App.Settings.
            DataContext = serveritems;
        }
        public Servers()
        {
            InitializeComponent();
        }

        private void BtnServer_Click(object sender, RoutedEventArgs e)
        {
            if (favClicked == false)
            {
                Button btndata = sender as Button;
                New_Servers server = (New_Servers)btndata.DataContext;
                if (MessageBox.Show("Do you want to connect to this server?", " Confirmation", System.Windows.MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // The chosen server and the intent flag go into shared settings before
                    // navigating. The cast to Main requires the page to be hosted in that window.
                    App.Settings.PendingServerforConnection = server;
                    App.Settings.IntentionalConnect = true;
                    ((Main)Window.GetWindow(this)).ContentFrame.Source = new Uri("Pages/Home.xaml", UriKind.Relative);
                }
            }
           

        }

        private void LblListServerName_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Label).Foreground = new SolidColorBrush(Color.FromRgb(255, 192, 7));
            foreach (Label childLabel in FindVisualChildren<Label>(ServerList, "lblListServerConnect").ToList())
            {
            }
        }

        private void LblListServerName_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Label).Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            foreach (Label childLabel in FindVisualChildren<Label>(ServerList, "lblListServerConnect").ToList())
            {
            }
        }

        /// <summary>
        /// Lazily walks the visual tree depth-first and yields every descendant named childName,
        /// including matches nested under another match. A null root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj, string childName) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    FrameworkElement frame = (child as FrameworkElement);
                    if (child != null && frame.Name == childName)
                    {
                        yield return (T)child;
                    }
                    foreach (T childOfChild in FindVisualChildren<T>(child, childName))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        private async void btnFav_Click(object sender, RoutedEventArgs e)
        {
            favClicked = true;
            DalriRenModel.Server server = (DalriRenModel.Server)((Button)sender).DataContext;
            // The flag is flipped and the list rebound before the server call, so the list shows
            // the change without waiting for it.
            server.is_favourited = (server.is_favourited ? false : true);
            listitems();
            try
            {
                await vpn.favserver(server);

                var servers = App.Settings.getServers();
                // Copies the new flag onto the stored entry with the same id and saves the list.
                // If the call or this lookup throws, the catch below ignores it.
                servers.Where(item => item.id == server.id).First().is_favourited = server.is_favourited;
                App.Settings.setServers(servers);
            }
            catch
            {

            }
            // The bubbled row click has passed by now, so the next one may prompt again.
            favClicked = false;
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {

            if (App.Settings.getServer() == null)
            {
                // With no current server yet, the first server for the default protocol becomes
                // current.
                App.Settings.setServer(App.Settings.firstServer(App.Settings.defaultProtocol));
            }

            listitems();
            if (vpn.isConnected())
            {
                New_Servers connected = vpn.getConnectedServer();
                lblLocation.Content = connected.city + ", " + connected.country + " " + connected.ip;
            }
            else
            {
                var ipResponse = await vpn.getip();
                // An empty query from the IP lookup leaves the location label blank.
                lblLocation.Content = string.IsNullOrEmpty(ipResponse.data.query) ? "" : ipResponse.data.city + ", " + ipResponse.data.country + " " + ipResponse.data.query;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var currentVerticalOffset = ServerScrollViewer.VerticalOffset;

            // Move the scrollbar by 50
            ServerScrollViewer.ScrollToVerticalOffset(currentVerticalOffset + 50);
        }
    }
}
