using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using System.Windows;
using System.Windows.Controls;

namespace DalriRen.Views
{
    /// <summary>
    /// Interaction logic for SignUpView.xaml
    /// </summary>
    public partial class SignUpView : BaseUserControl, ISignUpView
    {
        public SignUpView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// PasswordBox.Password is not bindable, so each change is copied to the view model here.
        /// </summary>
        private void PasswordChanged(object sender, RoutedEventArgs e)
        {
            (Context as ISignUpViewModel).Password = (sender as PasswordBox).Password;
        }

        public void ClearPassword()
        {
            this.PassBox.Password = null;
        }
    }
}
