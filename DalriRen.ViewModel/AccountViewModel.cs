using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IViewModels;
using System.Windows.Input;

namespace DalriRen.ViewModel
{
    /// <summary>
    /// The signed-in user's details and sign-out, shown within the settings screen.
    /// </summary>
    public class AccountViewModel : BaseViewModel, IAccountViewModel
    {
        private ILocalUserData LocalUserData { get; set; }
        private ILocalMiscData LocalMiscData { get; set; }

        public AccountViewModel(ILocalUserData localUserData, ILocalMiscData localMiscData) : base(null)
        {
            LocalUserData = localUserData;
            LocalMiscData = localMiscData;
        }

        public string Name => LocalUserData.GetUserInfo()?.Name;
        public string Email => LocalUserData.GetUserInfo()?.Email;
        public string ProductName => LocalMiscData.GetProductData()?.ProductName;

        /// <summary>
        /// The user or the plan may have changed since the settings screen last showed.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged(nameof(Email));
            OnPropertyChanged(nameof(ProductName));
        }

        public ICommand Upgrade => new RelayCommand(() => (IoC.Get<IUpgradeAccountViewModel>() as DialogViewModel)?.Show(false));

        /// <summary>
        /// Clears the stored user, resets the screens that keep state and shows the login screen.
        /// </summary>
        public ICommand SignOut
        {
            get
            {
                return new RelayCommand(() =>
                {
                    LocalUserData.ClearAll();
                    IoC.Get<IHomeViewModel>().Reset();
                    IoC.Get<IRecommendedListViewModel>().Reset();
                    IoC.Get<ICountriesViewModel>().Reset();
                    IoC.Get<IFavoriteServersViewModel>().Reset();
                    IoC.Get<ISmartConnectViewModel>().Reset();
                    ChangeMainChild<ILoginViewModel>();
                });
            }
        }
    }
}
