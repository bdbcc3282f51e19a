/*
 * Login view code-behind that forwards password input to the login view model and can empty the
 * password box.
 */
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using System.Windows;
using System.Windows.Controls;

namespace DalriRen.Views
{
    /// <summary>
    /// Interaction logic for LoginView.xaml
    /// </summary>
    public partial class LoginView : BaseUserControl, ILoginView
    {
        public LoginView()
        {
            this.InitializeComponent();

        }


        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be bound. This handler
        /// copies each change into the ILoginViewModel held by Context.
        /// </summary>
        private void PasswordChanged(object sender, RoutedEventArgs e)
        {
            (Context as ILoginViewModel).Password = (sender as PasswordBox).Password;
        }

        public void ClearPassword()
        {
            this.PassBox.Password = null;
        }


    }
}
