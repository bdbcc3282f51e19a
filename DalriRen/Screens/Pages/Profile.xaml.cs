/*
 * Profile page code-behind: when constructed, it fills the name, email and package labels with the
 * stored name, email and product read from App.Settings.
 */
using System.Windows;
using System.Windows.Controls;
using DalriRenLibrary;

namespace DalriRen.Screens.Pages
{
    /// <summary>
    /// Interaction logic for Profile.xaml
    /// </summary>
    public partial class Profile
    {
        public Profile()
        {
            InitializeComponent();

            name.Content = App.Settings.getName();
            email.Content = App.Settings.getEmail();

            package.Content = App.Settings.getProduct();
           
        }
    }
}
