using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.IDataFetcher;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IRemoteData;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace DalriRen.Tests
{
    /// <summary>
    /// The data jobs through ServersFetcher, LocationFetcher and UpdateFetcher, the remote classes
    /// and the API stand-in.
    /// </summary>
    public class ApiTests
    {
        public ApiTests()
        {
            TestEnvironment.SignOut();
        }

        private static IServersFetcher Fetcher => IoC.Get<IServersFetcher>();
        private static ILocalUserData User => IoC.Get<ILocalUserData>();
        private static ILocalMiscData Misc => IoC.Get<ILocalMiscData>();

        [Fact]
        public async Task SignInStoresTheAccountAndItsData()
        {
            var response = await Fetcher.AuthenticateAndGetAllSevers(TestEnvironment.Email, TestEnvironment.Password);

            Assert.True(response.Status);
            Assert.Equal(response.Data.Token, User.GetToken());
            Assert.Equal(TestEnvironment.Email, User.GetUserInfo().Email);
            Assert.Equal(TestEnvironment.Password, User.GetPassword());
            Assert.Equal(new[] { "Servers", "Streaming", "P2P" }, IoC.Get<ILocalServers>().GetServerCollection().Select(x => x.Name));
            Assert.Equal("Free", Misc.GetProductData().ProductName);
            Assert.StartsWith("10.66.0.", Misc.GetWireguardData().Ip);
            Assert.Contains("WG", Misc.GetEnabledProtocols());
            Assert.Contains("IKEV2", Misc.GetAvailableProtocols());
            Assert.Equal("Upgrade Your Account", Misc.GetUpgradeData().UpgradeServerData.Title);
            Assert.Empty(Misc.GetFavorites());
        }

        [Fact]
        public async Task AWrongPasswordStoresNothingAndGivesTheReplysMessage()
        {
            var response = await Fetcher.AuthenticateAndGetAllSevers(TestEnvironment.Email, "wrong");

            Assert.Equal("Invalid Credentials", response.Message);
            Assert.Null(User.GetUserInfo());
            Assert.Null(User.GetToken());

            // Any other refusal carries no data: it signs the user out with the reply's message.
            await TestEnvironment.SignIn();
            response = await Fetcher.AuthenticateAndGetAllSevers(TestEnvironment.Email, "");
            Assert.Equal("The password field is required.", response.Message);
            Assert.Null(User.GetToken());
            Assert.Empty(User.GetPassword());
        }

        [Fact]
        public async Task SignUpCreatesAnAccountThatCanSignIn()
        {
            var email = Guid.NewGuid().ToString("N") + "@example.com";

            Assert.True((await Fetcher.SignupData(email, "new-password", "Abc")).Status);
            Assert.False((await Fetcher.SignupData(email, "new-password", "Abc")).Status);
            Assert.True((await Fetcher.AuthenticateAndGetAllSevers(email, "new-password")).Status);
        }

        [Fact]
        public async Task ARefreshDropsEmptyGroupsAndCachesTheRestAndFavouritesFollowTheToggle()
        {
            await TestEnvironment.SignIn();

            Assert.NotNull(await Fetcher.ToggleFavorite(3));
            var response = await Fetcher.GetAllServers();

            Assert.True(response.Status);
            Assert.Equal(new[] { "Servers", "Streaming" }, response.Data.Select(x => x.Name));
            Assert.Equal(new[] { "Servers", "Streaming" }, IoC.Get<ILocalServers>().GetServerCollection().Select(x => x.Name));
            Assert.Equal(3, Assert.Single(Misc.GetFavorites()).Id);

            await Fetcher.ToggleFavorite(3);
            await Fetcher.GetAllServers();
            Assert.Empty(Misc.GetFavorites());
        }

        [Fact]
        public async Task LocationAndUpdateCheck()
        {
            await TestEnvironment.SignIn();

            var location = await IoC.Get<ILocationFetcher>().FetchLocation();
            var update = await IoC.Get<IUpdateFetcher>().FetchUpdates();

            Assert.Equal("Germany", location.Country);
            Assert.Equal("127.0.0.1", location.IP);
            Assert.Equal("2.0.0", update.Version);
            Assert.EndsWith("DalriRen-2.0.0.exe", update.Url);
            Assert.Empty(await IoC.Get<IRemoteUpdates>().SendAlertToServer(User.GetToken(), "us1.node.net", "Unreachable", "UDP", null));
        }

        [Fact]
        public async Task ProductsNeedAValidToken()
        {
            await TestEnvironment.SignIn();

            var products = await Fetcher.GetProductsPackage(User.GetToken());
            var refused = await Fetcher.GetProductsPackage("expired");

            Assert.Equal(new[] { "monthly", "yearly" }, products.Data.Select(x => x.uuid));
            Assert.False(refused.Status);
            Assert.Equal("HTTP Error: 401", refused.Message);
        }

        [Fact]
        public async Task FeedbackSubjectsAndPost()
        {
            await TestEnvironment.SignIn();

            var subjects = await Fetcher.GetSubjectSuggestionDropDown(User.GetToken());
            var sent = await Fetcher.PostResponseofFeedback(subjects.Data.Subjects[0].Id, "Fast servers");
            var refused = await Fetcher.PostResponseofFeedback(99, "Fast servers");

            Assert.Equal("Connection", subjects.Data.Subjects[0].Title);
            Assert.True(sent.status);
            Assert.False(refused.status);
        }
    }
}
