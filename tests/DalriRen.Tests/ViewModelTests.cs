using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.IDataFetcher;
using DalriRen.Common.Interfaces.IFileInfo;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Models;
using DalriRen.ViewModel;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace DalriRen.Tests
{
    /// <summary>
    /// The view models as DI builds them, against the API stand-in, with test doubles for the views.
    /// </summary>
    public class ViewModelTests
    {
        public ViewModelTests()
        {
            TestEnvironment.SignOut();
        }

        private static ILocalMiscData Misc => IoC.Get<ILocalMiscData>();
        private static IMainViewModel Main => IoC.Get<IMainViewModel>();

        [Fact]
        public async Task LoginWithAWrongPasswordShowsTheReplyAndWithTheRightOneOpensHome()
        {
            var login = (LoginViewModel)IoC.Get<ILoginViewModel>();
            login.Email = TestEnvironment.Email;
            login.Password = "wrong";
            await login.AuthenticateAndPopulateData();

            Assert.Equal("Login Failed!: Invalid Credentials", Assert.Single(FakeView.Dialogs));
            Assert.Null(IoC.Get<ILocalUserData>().GetUserInfo());

            login.Password = TestEnvironment.Password;
            await login.AuthenticateAndPopulateData();

            Assert.Equal(TestEnvironment.Email, IoC.Get<ILocalUserData>().GetUserInfo().Email);
            Assert.IsType<HomeViewModel>(Main.CurrentChild);
            Assert.True(((FakeView)login.View).PasswordCleared);
            Assert.Equal(TestEnvironment.Password, Constants.Password);
        }

        [Fact]
        public async Task OfflineSignInAndSignUpHideTheLoaderAndSayWhy()
        {
            var closed = "http://127.0.0.1:" + TestEnvironment.FreePort();
            var login = (LoginViewModel)IoC.Get<ILoginViewModel>();
            var signup = (SignUpViewModel)IoC.Get<ISignUpViewModel>();
            signup.Email = "offline@example.com";
            signup.Password = "offline-password";
            try
            {
                Environment.SetEnvironmentVariable("DALRIREN_CHECK_URL", closed);
                login.ShowLoader();
                await login.AuthenticateAndPopulateData();
                Assert.False(Main.IsLoaderVisible);

                Environment.SetEnvironmentVariable("DALRIREN_API_URL", closed);
                signup.ShowLoader();
                await signup.SignupMethod();
                Assert.False(Main.IsLoaderVisible);
            }
            finally
            {
                Environment.SetEnvironmentVariable("DALRIREN_CHECK_URL", TestEnvironment.Api.Root + "/");
                Environment.SetEnvironmentVariable("DALRIREN_API_URL", TestEnvironment.Api.ApiUrl);
            }
            Assert.Equal(new[] { "Failed to connect!", "Signup Failed!" }, FakeView.Dialogs.Select(x => x.Split(':')[0]));
        }

        [Fact]
        public async Task SplashOpensLoginWithoutAUserAndHomeWithOne()
        {
            var splash = IoC.Get<ISplashViewModel>();

            await splash.Initialize();
            Assert.IsType<LoginViewModel>(Main.CurrentChild);

            await TestEnvironment.SignIn();
            await splash.Initialize();
            Assert.IsType<HomeViewModel>(Main.CurrentChild);
        }

        [Fact]
        public async Task SignOutClearsTheUserAndOpensLogin()
        {
            await TestEnvironment.SignIn();

            ((AccountViewModel)IoC.Get<IAccountViewModel>()).SignOut.Execute(null);

            Assert.Null(IoC.Get<ILocalUserData>().GetUserInfo());
            Assert.Null(IoC.Get<ILocalUserData>().GetToken());
            Assert.IsType<LoginViewModel>(Main.CurrentChild);
        }

        [Fact]
        public async Task TheServersFilterSortsTheCountriesAndTheSearchNarrowsTheList()
        {
            await TestEnvironment.SignIn();
            Misc.SetSelectedProtocol("Auto");
            var servers = (ServersViewModel)IoC.Get<IServersViewModel>();

            servers.FilterSearchBox.Execute("Popularity");
            Assert.Equal(new[] { "United States", "Germany", "Netherlands" }, servers.Countries.ServerList.Select(x => x.Country));
            servers.FilterSearchBox.Execute("Alphabetically");
            Assert.Equal(new[] { "Germany", "Netherlands", "United States" }, servers.Countries.ServerList.Select(x => x.Country));

            var search = (SearchableServersListViewModel)servers.Search;
            search.RefreshList(null);
            search.SearchText = "nether";
            Assert.Equal(new[] { "Amsterdam" }, search.ServerList.Where(x => search.Filter(x)).Select(x => x.Name));
        }

        [Fact]
        public async Task MarkFavoriteAddsAndRemovesInBothListsAndTheStore()
        {
            await TestEnvironment.SignIn();
            var recommended = (RecommendedListViewModel)IoC.Get<IRecommendedListViewModel>();
            var favorites = IoC.Get<IFavoriteServersViewModel>();
            var server = IoC.Get<ILocalServers>().GetServerCollection()[0].Servers[1];
            recommended.Initialize();

            server.IsFavourited = true;
            recommended.MarkFavorite.Execute(server);
            Assert.Contains(Misc.GetFavorites(), x => x.ServerName == server.ServerName);
            Assert.Contains(favorites.ServerList, x => x.ServerName == server.ServerName);

            // A stale tick on a stored favourite changes nothing, here or at the provider.
            recommended.MarkFavorite.Execute(server);

            server.IsFavourited = false;
            recommended.MarkFavorite.Execute(server);
            Assert.DoesNotContain(Misc.GetFavorites(), x => x.ServerName == server.ServerName);
            Assert.DoesNotContain(favorites.ServerList, x => x.ServerName == server.ServerName);

            await Task.Delay(1000);
            await IoC.Get<IServersFetcher>().GetAllServers();
            Assert.DoesNotContain(Misc.GetFavorites(), x => x.ServerName == server.ServerName);
        }

        [Fact]
        public void SplitTunnellingRefusesRepeatsAndItselfAndSavesWhatItKeeps()
        {
            var split = (SplitTunnellingViewModel)IoC.Get<ISplitTunnellingViewModel>();
            split.IsSplitTunnelingEnabled = true;
            split.AddAppFromFile(new TestFile("/opt/browser", "Browser"));
            split.AddAppFromFile(new TestFile("/opt/browser", "Browser"));
            split.AddAppFromFile(new TestFile(Constants.AppPath, "DalriRen"));
            split.CloseWindow.Execute(null);

            Assert.Equal(new[] { "Split Tunneling app already added: Browser already exists in Added apps.", "Split Tunneling app cannot be added: The running and the selected app cannot be same." }, FakeView.Dialogs);
            var loaded = (SplitTunnellingViewModel)IoC.Get<ISplitTunnellingViewModel>();
            Assert.True(loaded.IsSplitTunnelingEnabled);
            Assert.Equal("/opt/browser", Assert.Single(loaded.AddedApps).CompleteExePath);
        }

        [Fact]
        public async Task UpgradeLoadsTheProductsAndSelectsTheFirst()
        {
            await TestEnvironment.SignIn();

            var upgrade = (UpgradeAccountViewModel)IoC.Get<IUpgradeAccountViewModel>();
            TestEnvironment.WaitFor(() => upgrade.Features != null);
            TestEnvironment.WaitFor(() => !Main.IsLoaderVisible);

            Assert.Equal(new[] { true, false }, upgrade.Products.Select(x => x.IsSelected));
            Assert.Equal(new[] { "All servers", "10 devices" }, upgrade.Features.Select(x => x.title));
        }

        [Fact]
        public async Task SettingsAreStoredAndActWhereTheirNamesSay()
        {
            await TestEnvironment.SignIn();
            var setting = (SettingViewModel)IoC.Get<ISettingViewModel>();
            var settings = (SettingsViewModel)IoC.Get<ISettingsViewModel>();

            setting.RedialOnDrop = true;
            setting.SelectedProtocol = "WG";
            Assert.True(Misc.GetRedialOnDrop());
            Assert.Equal(new[] { "Germany" }, IoC.Get<ICountriesViewModel>().ServerList.Select(x => x.Country));
            TestEnvironment.WaitFor(() => IoC.Get<ISmartConnectViewModel>().SmartServer?.Protocol == "WG");

            settings.ToggleTrusted.Execute(new SetTrustedLocation { ssid = "cafe", isTrusted = true });
            Assert.Equal("cafe", Assert.Single(Misc.GetSSIDTrustedData()).ssid);
            settings.ToggleTrusted.Execute(new SetTrustedLocation { ssid = "cafe", isTrusted = false });
            Assert.Empty(Misc.GetSSIDTrustedData());
        }

        [Fact]
        public async Task SmartConnectChoosesFromAFilledListAndGoesBack()
        {
            await TestEnvironment.SignIn();
            Misc.SetSelectedProtocol("Auto");
            var smart = (SmartConnectViewModel)IoC.Get<ISmartConnectViewModel>();

            smart.ChooseServer.Execute(null);
            var list = Assert.IsType<SmartConnectSearchableServersListViewModel>(Main.CurrentChild);
            Assert.NotEmpty(list.ServerList);
            list.Back.Execute(null);
            Assert.Same(smart, Main.CurrentChild);
        }

        [Fact]
        public async Task TheAccountLinesFollowTheUserEachTimeSettingsShows()
        {
            var settings = (SettingsViewModel)IoC.Get<ISettingsViewModel>();
            var changed = new System.Collections.Generic.List<string>();
            ((AccountViewModel)settings.Account).PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            await TestEnvironment.SignIn();

            ((FakeView)settings.View).Load();
            Assert.Equal(new[] { "Email", "ProductName" }, changed);
            Assert.Equal(TestEnvironment.Email, ((AccountViewModel)settings.Account).Email);
        }

        [Fact]
        public void DIResolvesEveryViewModelItRegisters()
        {
            var types = new[] { typeof(IMainViewModel), typeof(IHomeViewModel), typeof(ILoginViewModel), typeof(ICountriesViewModel), typeof(IFavoriteServersViewModel),
                typeof(ISearchableServersListViewModel), typeof(ISmartConnectSearchableServersListViewModel), typeof(IServersViewModel), typeof(IServersListViewModel),
                typeof(ISmartConnectViewModel), typeof(IRecommendedListViewModel), typeof(ISettingsViewModel), typeof(IHelpSettingsViewModel), typeof(ISettingViewModel),
                typeof(ISplitTunnellingViewModel), typeof(IAccountViewModel), typeof(ISplashViewModel), typeof(IDialogViewModel), typeof(INotificationViewModel),
                typeof(IUpgradeAccountViewModel), typeof(IAddFeedBackViewModel), typeof(ISignUpViewModel), typeof(IProductPackageViewModel), typeof(DalriRen.ViewModel.SignalR.SignalRClient) };

            foreach (var type in types)
                Assert.True(typeof(IoC).GetMethod("Get").MakeGenericMethod(type).Invoke(null, null) != null, type.Name);
        }

        private class TestFile : IFileInfo
        {
            public TestFile(string path, string description)
            {
                FilePath = path;
                FileDescription = description;
            }

            public string FilePath { get; }
            public string FileDescription { get; }
            public byte[] FileIcon => new byte[0];
        }
    }
}
