/*
 * Backs the sign-up screen with bound email, password and password-visibility state. The
 * Authenticate command shows the loader and calls SignupMethod, which registers the credentials
 * through IServersFetcher.SignupData. On a true Status it signs in with the same email and
 * password through AuthenticateAndPopulateData. That sign-in treats stored user info in
 * LocalUserData as success, then clears the password, opens the home view model and enables ad
 * blocking. Unlike login, no connectivity probe runs first and no credentials are copied to
 * Constants.
 */
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces;
using DalriRen.Common.Interfaces.IDataFetcher;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using DalriRen.Common.Models;
using System;
using System.Threading.Tasks;
using VPN;
using VPN.Common.Helpers;
using VPN.Common.Models;
using System.Net.NetworkInformation;
using System.Windows.Input;

namespace DalriRen.ViewModel
{
    public class SignUpViewModel : BaseViewModel, ISignUpViewModel
    {
        private String email;
        private String password;
        private bool isPasswordVisible;

        private ILocalUserData LocalUserData { set; get; }

        /// <summary>
        /// Fetched from the container on each access; LocalUserData is instead fixed at
        /// construction.
        /// </summary>
        private ILocalMiscData LocalMiscData => IoC.Get<ILocalMiscData>();


        public SignUpViewModel(ISignUpView view, ILocalUserData localUserData) : base(view)
        {
            LocalUserData = localUserData;
        }

        public String Email
        {
            get { return email; }
            set
            {
                email = value; OnPropertyChanged("Email");
            }
        }

        public String Password
        {
            get { return password; }
            set { password = value; OnPropertyChanged("Password"); }
        }


        public bool IsPasswordHidden
        {
            get { return !IsPasswordVisible; }
        }

        public bool IsPasswordVisible
        {
            get { return isPasswordVisible; }
            set
            {
                isPasswordVisible = value;
                OnPropertyChanged("IsPasswordVisible");
                OnPropertyChanged("IsPasswordHidden");
            }
        }

        /// <summary>
        /// SignupMethod calls this after a successful registration. It hides the loader that
        /// SignupMethod re-showed, and the fetcher's response only supplies the failure message.
        /// </summary>
        public async Task AuthenticateAndPopulateData()
        {
            var response = await IoC.Get<IServersFetcher>().AuthenticateAndGetAllSevers(Email, Password);

            ExecuteOnUIThread(() =>
            {
                HideLoader();

                if (LocalUserData.GetUserInfo() != null)
                {
                    ClearPassword();
                    ChangeMainChild<IHomeViewModel>();
                    LocalMiscData.SetEnableAdBlock(true);
                    return;
                }

                ShowDialog("Signup Failed!", response?.Message ?? "Sorry, we couldn't process your request. Please try again later or contact our support if the issue persists.");




            });
        }




        /// <summary>
        /// The third argument is passed to SignupData as a fixed literal. The result is handled on
        /// the UI thread, where the loader shown by the Authenticate command is hidden first.
        /// </summary>
        public async Task SignupMethod()
        {
            var response = await IoC.Get<IServersFetcher>()
             .SignupData(Email, Password, "Abc");
            ExecuteOnUIThread(() =>
            {
                HideLoader();
                // A null response (no answer from the API) falls to the failure dialog.
                if (response?.Status == true)
                {
                    // Shown again at once so the loader stays up through the follow-up sign-in,
                    // which hides it itself; that call is not awaited.
                    ShowLoader();
                    AuthenticateAndPopulateData();

                }
                else
                {
                    ShowDialog("Signup Failed!", response?.Message ?? "Sorry, we couldn't process your request. Please try again later or contact our support if the issue persists.");


                }



            });
        }


        /// <summary>
        /// Starts registration rather than plain sign-in: it shows the loader and calls
        /// SignupMethod without awaiting it.
        /// </summary>
        public ICommand Authenticate
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ShowLoader();
                    SignupMethod();
                });
            }
        }

        /// <summary>
        /// A new command on each read; flipping IsPasswordVisible also refreshes IsPasswordHidden.
        /// </summary>
        public ICommand TogglePasswordVisibility
        {
            get
            {
                return new RelayCommand(() =>
                {
                    IsPasswordVisible = !IsPasswordVisible;
                });
            }
        }



        /// <summary>
        /// Runs only after the follow-up sign-in has used Password, then empties both the
        /// ISignUpView password box and the bound property.
        /// </summary>
        private void ClearPassword()
        {
            (View as ISignUpView).ClearPassword();
            Password = string.Empty;
        }

        /// <summary>
        /// Returns the main area to the login view model, whatever string is passed.
        /// </summary>
        public ICommand OpenUrl
        {
            get
            {
                return new RelayCommand<string>((type) =>
                {
                    ChangeMainChild<ILoginViewModel>();
                });
            }
        }
    }
}
