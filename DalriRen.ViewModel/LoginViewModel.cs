/*
 * Backs the login screen: it holds the bound email, password, remember-me and password-visibility
 * state, and runs sign-in. The Authenticate command shows the loader and starts
 * AuthenticateAndPopulateData. That method first probes Constants.CheckUrl for connectivity, then
 * asks IServersFetcher to authenticate and fetch servers. Success is judged by whether
 * LocalUserData now holds user info. On success the credentials go to Constants, the password is
 * cleared, the home view model is shown and ad blocking is enabled. Failures show a dialog, and
 * the offline dialog offers Retry.
 */
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces;
using DalriRen.Common.Interfaces.IDataFetcher;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using DalriRen.Common.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VPN;
using VPN.Common.Helpers;
using VPN.Common.Models;
using System.Net.NetworkInformation;
using System.Windows.Input;
using System.Net.Http;

namespace DalriRen.ViewModel
{
    public class LoginViewModel : BaseViewModel, ILoginViewModel
    {
        private String email;
        private String password;

        private Boolean rememberMe;
        private bool isPasswordVisible;
        private ILocalUserData LocalUserData { set; get; }
        /// <summary>
        /// Resolved from the container on every access, unlike LocalUserData, which is injected
        /// once in the constructor.
        /// </summary>
        private ILocalMiscData LocalMiscData => IoC.Get<ILocalMiscData>();
        public LoginViewModel(ILoginView view, ILocalUserData localUserData) : base(view)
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

        public Boolean RememberMe
        {
            get => rememberMe;
            set
            {
                rememberMe = value;
                OnPropertyChanged("RememberMe");
            }
        }

        /// <summary>
        /// Read-only inverse of IsPasswordVisible; it has no setter, so the IsPasswordVisible
        /// setter raises its change event.
        /// </summary>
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
        /// Expects the loader to be showing on entry; each path hides it, either on the UI thread
        /// after authentication or when the connectivity probe fails.
        /// </summary>
        public async Task AuthenticateAndPopulateData()
        {
            var isNetworkConnected = false;

            try
            {
                using (var httpClient = new HttpClient())
                {
                    // The probe waits at most 3 seconds. A timeout, a DNS failure or any other
                    // exception lands in the catch, and a non-2xx status also counts as offline.
                    httpClient.Timeout = TimeSpan.FromSeconds(3);
                    var response = await httpClient.GetAsync(Constants.CheckUrl);
                    isNetworkConnected = response.IsSuccessStatusCode;
                }
            }
            catch (Exception)
            {
                isNetworkConnected = false;
            }

            if (isNetworkConnected)
            {
                var response = await IoC.Get<IServersFetcher>().AuthenticateAndGetAllSevers(Email, Password);

                ExecuteOnUIThread(() =>
                {
                    HideLoader();

                    // The fetcher's reply does not decide success; stored user info does. The
                    // reply only supplies the failure message, with a fixed text when it or its
                    // Message is null.
                    if (LocalUserData.GetUserInfo() != null)
                    {
                        // Copied before ClearPassword empties Password.
                        Constants.Email = Email;
                        Constants.Password = Password;
                        ClearPassword();
                        ChangeMainChild<IHomeViewModel>();
                        LocalMiscData.SetEnableAdBlock(true);
                        return;
                    }

                    ShowDialog("Login Failed!", response?.Message ?? "Sorry, we couldn't process your request. Please try again later or contact our support if the issue persists.");
                  
                });
            }
            else
            {
                // Retry reruns the whole method, including the connectivity check, without
                // awaiting it.
                ExecuteOnUIThread(HideLoader);
                ShowDialog("Failed to connect!", "Sorry, we couldn't process your request. Please check your internet connection.", new KeyValuePair<string, ICommand>("Retry", new RelayCommand(() =>{ AuthenticateAndPopulateData(); })));
            }
        }



        /// <summary>
        /// Each read builds a new command that flips IsPasswordVisible, which then notifies both
        /// visibility properties.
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
        public ICommand Authenticate
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ShowLoader();
                    // Not awaited; the method hides the loader itself.
                    AuthenticateAndPopulateData();
                });
            }
        }

        /// <summary>
        /// Empties the password box through ILoginView as well as the bound property.
        /// </summary>
        private void ClearPassword()
        {
            (View as ILoginView).ClearPassword();
            Password = string.Empty;
        }
        /// <summary>
        /// Switches the main area to the sign-up view model, whatever string is passed.
        /// </summary>
        public ICommand OpenUrl
        {
            get
            {
                return new RelayCommand<string>((type) =>
                {
                    ChangeMainChild<ISignUpViewModel>();

                });
            }
        }
    }
}
