using DalriRen.Common.Interfaces.IDataFetcher;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using System.Threading.Tasks;

namespace DalriRen.ViewModel
{
    /// <summary>
    /// The first screen: a signed-in user gets fresh servers and the home screen, anyone else the
    /// login screen.
    /// </summary>
    public class SplashViewModel : BaseViewModel, ISplashViewModel
    {
        private ILocalUserData LocalUserData { get; set; }
        private IServersFetcher ServersFetcher { get; set; }

        public SplashViewModel(ISplashView view, ILocalUserData localUserData, IServersFetcher serversFetcher) : base(view)
        {
            LocalUserData = localUserData;
            ServersFetcher = serversFetcher;
        }

        public async Task Initialize()
        {
            if (LocalUserData.GetUserInfo() != null && !string.IsNullOrEmpty(LocalUserData.GetToken()))
            {
                await ServersFetcher.GetAllServers();
                ExecuteOnUIThread(() => ChangeMainChild<IHomeViewModel>());
            }
            else
            {
                ExecuteOnUIThread(() => ChangeMainChild<ILoginViewModel>());
            }
        }
    }
}
