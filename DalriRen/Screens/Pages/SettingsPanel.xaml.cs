/*
 * Settings window that lets the user pick a connection protocol from the list held in
 * App.Settings. On load it fills the combo box and preselects the default protocol; a change
 * stores the choice and asks the page in the owning Main window's frame to rebuild its list, so
 * Owner must be a Main window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using DalriRenLibrary;


using Microsoft.Win32;
using DalriRenModel.ViewModels;

using ToastNotifications.Core;


namespace DalriRen.Screens.Pages
{
    /// <summary>
    /// Interaction logic for SettingsPanel.xaml
    /// </summary>
    public partial class SettingsPanel : Window
    {
        public SettingsPanel()
        {
            InitializeComponent();
        } 

        private void protocolSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            App.Settings.setProtocol((((ComboBoxItem)protocolSelection.SelectedItem).Content).ToString());
            // Only the Home and Servers pages are refreshed, matched by exact type; any other page
            // in the frame keeps its current list.
            if ((((Main)Owner).ContentFrame.Content).GetType() == Type.GetType("DalriRen.Screens.Pages.Home"))
            {

                ((Home)((Main)Owner).ContentFrame.Content).listitems();
            }
            else if ((((Main)Owner).ContentFrame.Content).GetType() == Type.GetType("DalriRen.Screens.Pages.Servers"))
            {
                ((Servers)((Main)Owner).ContentFrame.Content).listitems();
            }

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBoxItem[] boxItem = new ComboBoxItem[App.Settings.getProtocols().Count()];
            foreach (string item in App.Settings.getProtocols())
            {
                // Each protocol gets a new item whose name and content are the protocol string.
                boxItem[0] = new ComboBoxItem();
                boxItem[0].Name = item;
                boxItem[0].Content = item;
                boxItem[0].IsSelected = App.Settings.defaultProtocol == item ? true : false;
                protocolSelection.Items.Add(boxItem[0]);
            }
        }
    }
}
