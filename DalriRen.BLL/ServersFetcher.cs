/*
 * Handles the server list and account data for the app. It signs the user in, loads and caches the
 * server list, and falls back to cached copies when the remote service fails. Remote results pass
 * through RemoteServers, are filtered, and are written into three injected stores (LocalServers,
 * LocalMiscData, LocalUserData). GetAllServers later reads those stores back when remote data is
 * unusable. GetAllServers and ToggleFavorite send whatever token the last sign-in left in
 * LocalUserData. Sign-in clears that token when the response has no user info. Latency probing and
 * UI notifications are resolved separately through IoC.
 */
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.IDataFetcher;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IRemoteData;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Models;
using System;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Linq;
using System.Globalization;
using Microsoft.Win32;
using DalriRen.Common.Interfaces.IDispatcher;

namespace DalriRen.BLL
{
    public class ServersFetcher : BaseBLL, IServersFetcher
    {
        private IRemoteServers RemoteServers { get; set; }
        private ILocalServers LocalServers { get; set; }
        private ILocalMiscData LocalMiscData { get; set; }
        private ILocalUserData LocalUserData { get; set; }

        public ServersFetcher(IRemoteServers remoteServers, ILocalServers localServers, ILocalUserData localUserData, ILocalMiscData localMiscData)
        {
            RemoteServers = remoteServers;
            LocalServers = localServers;
            LocalUserData = localUserData;
            LocalMiscData = localMiscData;
        }

        /// <summary>
        /// Sends the stored token with the server id and returns whatever the remote call yields;
        /// nothing is cached or caught here.
        /// </summary>
        public async Task<object> ToggleFavorite(int serverId)
        {
            return await RemoteServers.ToggleFavorite(LocalUserData.GetToken(), serverId);
        }

        /// <summary>
        /// Returns the second dot-separated segment of the selected language, so "a.en.b" gives
        /// "en". A null selection short-circuits the whole chain to null, while a value with no dot
        /// makes index 1 throw.
        /// </summary>
        private string GetLanguage()
        {
            return LocalMiscData.GetSelectedLanguage()?.Split('.')[1];
        }

        /// <summary>
        /// The remote call runs outside the outer try, so its exceptions reach the caller. Only the
        /// later processing falls back to cached data.
        /// </summary>
        public async Task<ResponseRoot<List<ServerGroup>>> GetAllServers()
        {
            var remoteServersData = await RemoteServers.GetServers(LocalUserData.GetToken());

            try
            {
                // A null or unsuccessful response normally means the cached collection is returned
                // instead of the remote one.
                if (remoteServersData == null || !remoteServersData.Status)
                {
                    // When a URL argument is set, the unsuccessful remote response is still
                    // filtered, cached and returned rather than replaced by the cache.
                    if (!string.IsNullOrEmpty(Constants.UrlArgument)) {
                        try
                        {
                            // Groups whose Servers is null or empty are dropped before caching.
                            // SetFavorites can then read every group's Servers without a null
                            // check.
                            remoteServersData.Data = remoteServersData.Data
                                .Where(g => g.Servers != null && g.Servers.Any())
                                .ToList();
                            SetLocalData(remoteServersData);
                        }
                        catch (Exception e) { }
                        return remoteServersData;
                    }
                    return GetLocalData();
                }

                // Failures while filtering or caching are swallowed, so the remote response is
                // still returned even if the cache was only partly written.
                try
                {
                    remoteServersData.Data = remoteServersData.Data
                                    .Where(g => g.Servers != null && g.Servers.Any())
                                    .ToList();

                    SetLocalData(remoteServersData);
                }
                catch (Exception e) { }
                return remoteServersData;
            }
            catch (Exception e)
            {
                // Any other failure in processing serves the last cached data.
                return GetLocalData();
            }
        }

        /// <summary>
        /// Starts one ping per server in the group at once and completes when all of them have
        /// finished. Each ping writes its result into its own Server.
        /// </summary>
        private async Task PingServersAsync(ServerGroup countryServers)
        {
            var pingTasks = countryServers.Servers.Select(PingServerAsync).ToList();
            await Task.WhenAll(pingTasks);
        }

        /// <summary>
        /// Fills server.ms with a latency string and never throws. A successful echo gives the real
        /// round trip, such as "42 ms". A timeout, failed status or exception gives a random value
        /// from 100 to 150 inclusive, because Next's upper bound 151 is exclusive.
        /// </summary>
        public async Task PingServerAsync(Server server)
        {
            using (Ping myPing = new Ping())
            {
                try
                {
                    int timeout = 3000;
                    // Ping.Send blocks, so it runs on the thread pool to keep the caller free. The
                    // 3000 ms timeout bounds each attempt.
                    var reply = await Task.Run(() => myPing.Send(server.Ip, timeout));
                    if (reply.Status == IPStatus.Success)
                    {
                        server.ms = reply.RoundtripTime.ToString() + " ms";
                    }
                    else
                    {
                        Random random = new Random();
                        int randomNumber = random.Next(100, 151);
                        server.ms = randomNumber.ToString() + " ms";
                    }
                }
                catch (Exception ex)
                {
                    Random random = new Random();
                    int randomNumber = random.Next(100, 151);
                    server.ms = randomNumber.ToString() + " ms";
                }
            }
        }

        /// <summary>
        /// Empties the server and protocol lists in place and nulls product and WireGuard data.
        /// Null parts are skipped, and any exception is swallowed.
        /// </summary>
        private void ClearOldData(ResponseRoot<List<ServerGroup>> remoteServersData)
        {
            try
            {
                remoteServersData?.Data?.Clear();
                if (remoteServersData?.Product != null)
                {
                    remoteServersData.Product = null;
                }
                if (remoteServersData?.WireguardData != null)
                {
                    remoteServersData.WireguardData = null;
                }
                remoteServersData?.EnabledProtocols?.Clear();
                remoteServersData?.AvailableProtocols?.Clear();
            }
            catch (Exception ex)
            {

            }        
        }

        /// <summary>
        /// Writes the server list, product, WireGuard data and both protocol lists to the local
        /// stores, then derives the favorites. GetLocalData reads back the same fields.
        /// </summary>
        private void SetLocalData(ResponseRoot<List<ServerGroup>> remoteServersData)
        {
            LocalServers.SetServerCollection(remoteServersData.Data);

            LocalMiscData.SetProductData(remoteServersData.Product);
            LocalMiscData.SetWireguardData(remoteServersData.WireguardData);
            LocalMiscData.SetEnabledProtocols(remoteServersData.EnabledProtocols);
            LocalMiscData.SetAvailableProtocols(remoteServersData.AvailableProtocols);
            SetFavorites(remoteServersData.Data);
        }

        #region AccountDetails

        /// <summary>
        /// Calls the same authentication endpoint as sign-in but stores nothing, so it only reports
        /// whether the credentials are accepted.
        /// </summary>
        public async Task<ResponseRoot<UserData>> CheckUpdatedPassword(string email, string password)
        {
            try
            {
                return await RemoteServers.AuthenticateAndGetSevers(PreparePlatformToken(email), email, password, GetOSDetails());
            }
            catch (Exception e)
            {
                // An email without '@' makes PreparePlatformToken's Substring throw
                // ArgumentOutOfRangeException, whose message contains "cannot be less than zero".
                // That text is shown as "Invalid credentials" instead.
                return new ResponseRoot<UserData>
                {
                    Message = (e.Message.ToLower().Contains("cannot be less than zero")) ? "Invalid credentials" : e.Message
                };
            }
        }

        /// <summary>
        /// Registers a new account and returns the response unchanged; exceptions become a response
        /// carrying a message, mapped as in CheckUpdatedPassword.
        /// </summary>
        public async Task<ResponseRoot<UserData>> SignupData(string email, string password, string name)
        {
            try
            {
                return await RemoteServers.SignUp(email, password, name);
            }
            catch (Exception e)
            {
                return new ResponseRoot<UserData>
                {
                    Message = (e.Message.ToLower().Contains("cannot be less than zero")) ? "Invalid credentials" : e.Message
                };
            }
        }

        /// <summary>
        /// A failure message starting with the HTTP 401 prefix becomes Status false with "HTTP
        /// Error: 401", so callers can tell an expired or rejected token apart from other errors.
        /// </summary>
        public async Task<ResponseRoot<List<ProductPackages>>> GetProductsPackage(string token)
        {
            try
            {
                return await RemoteServers.GetProductsPackage(token);
            }
            catch (Exception e)
            {
                if (e.Message.StartsWith("API call failed with HTTP 401"))
                {
                    return new ResponseRoot<List<ProductPackages>>
                    {
                        Status = false,
                        Message = "HTTP Error: 401"
                    };
                }
                else
                {
                    return new ResponseRoot<List<ProductPackages>>
                    {
                        Message = (e.Message.ToLower().Contains("cannot be less than zero")) ? "Something went wrong" : e.Message
                    };
                }

            }
        }

        /// <summary>
        /// Returns null on any exception, so callers must treat null as a failed load.
        /// </summary>
        public async Task<SubjectResponseRoot> GetSubjectSuggestionDropDown(string token)
        {
            try
            {

                return await RemoteServers.GetSubjectSuggestionDropDown(token);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Posts feedback text for the chosen subject id; as above, any exception yields null
        /// rather than a response.
        /// </summary>
        public async Task<FeedbackResponse> PostResponseofFeedback(int id, string suggestiontext)
        {
            try
            {

                return await RemoteServers.PostResponseofFeedback(id, suggestiontext);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Signs in and, on success, replaces the cached account, token, password and server data.
        /// A response without user info wipes the stored credentials instead.
        /// </summary>
        public async Task<ResponseRoot<UserData>> AuthenticateAndGetAllSevers(string email, string password)
        {

            try
            {
                var userData = await RemoteServers.AuthenticateAndGetSevers(PreparePlatformToken(email), email, password, GetOSDetails());
                // The exact text "Invalid Credentials" returns at once and leaves previously
                // stored credentials untouched. This check reads Message before any null check, so
                // a null response throws and ends in the catch below.
                if (userData.Message == "Invalid Credentials")
                {
                    return userData;
                }
                if (userData?.Data?.UserInfo != null)
                {
                    // Each server's ms is reset to null before caching, so latency is filled in
                    // again by PingServerAsync. This loop assumes ServerData and every group's
                    // Servers are non-null.
                    foreach (var g in userData.Data.ServerData)
                    {
                        foreach (var s in g.Servers)
                        {
                            s.ms = null;
                        }
                    }
                    // Upgrade data is fetched with the new token. A null result is replaced by the
                    // built-in defaults, so SetLocalData always receives a value from here.
                    var upgradeData = await IoC.Get<IUpdateFetcher>().FetchUpgradeData(userData.Data.Token);
                    SetLocalData(userData, password, upgradeData ?? GetDefaultUpgradeData());
                }
                else
                {
                    // The failure path guards ServerData, which the success path does not, before
                    // clearing latencies.
                    if (userData.Data?.ServerData != null)
                    {
                        foreach (var g in userData.Data.ServerData)
                        {
                            foreach (var s in g.Servers)
                            {
                                s.ms = null;
                            }
                        }
                    }
                    // Clearing all three values means GetAllServers and ToggleFavorite will send a
                    // null token afterwards.
                    LocalUserData.SetUserInfo(null);
                    LocalUserData.SetToken(null);
                    LocalUserData.SetPassword(null);
                }
                return userData;
            }
            catch (Exception e)
            {
                return new ResponseRoot<UserData>
                {
                    Message = (e.Message.ToLower().Contains("cannot be less than zero")) ? "Invalid credentials" : e.Message
                };
            }
        }

        /// <summary>
        /// Resolved from IoC on every access rather than kept in a field.
        /// </summary>
        protected static IDispatcher Dispatcher
        {
            get
            {
                return IoC.Get<IDispatcher>();
            }
        }

        /// <summary>
        /// If IoC yields no dispatcher, this returns null instead of a Task, and awaiting it
        /// throws.
        /// </summary>
        public virtual Task ExecuteOnUIThreadAsync(Action action)
        {
            return Dispatcher?.InvokeAsync(action);
        }

        /// <summary>
        /// Any failure, including a missing dispatcher, is swallowed, so a notification can
        /// silently not appear.
        /// </summary>
        public async Task ShowNotification(string body, bool isSticky = false)
        {
            try
            {
                await ExecuteOnUIThreadAsync(() =>
                {
                    var vm = IoC.Get<INotificationViewModel>();
                    vm.Body = body;
                    // A sticky notification passes null so it stays until dismissed; otherwise
                    // 5000 is passed as its display duration.
                    vm.Show(isSticky ? (int?)null : 5000);
                });
            }
            catch { }
        }

        /// <summary>
        /// Stores the plain password alongside the token. Upgrade data is written only when
        /// non-null, so a null argument keeps the previously stored value.
        /// </summary>
        private void SetLocalData(ResponseRoot<UserData> userData, string password, UpgradeData upgradeData)
        {

            LocalServers.SetServerCollection(userData.Data.ServerData);
            LocalUserData.SetUserInfo(userData.Data.UserInfo);
            LocalUserData.SetToken(userData.Data.Token);
            LocalUserData.SetPassword(password);

            LocalMiscData.SetProductData(userData.Data.Product);
            LocalMiscData.SetWireguardData(userData.Data.WireguardData);
            LocalMiscData.SetEnabledProtocols(userData.Data.EnabledProtocols);
            LocalMiscData.SetAvailableProtocols(userData.Data.AvailableProtocols);

            if (upgradeData != null)
            {
                LocalMiscData.SetUpgradeData(upgradeData);
            }

            SetFavorites(userData.Data.ServerData);
        }

        /// <summary>
        /// Collects every server flagged IsFavourited across all groups into one flat list and
        /// replaces the stored favorites with it.
        /// </summary>
        private void SetFavorites(List<ServerGroup> serverGroups)
        {
            var favoriteServers = new List<Server>();
            foreach (var group in serverGroups)
            {
                favoriteServers.AddRange(group.Servers.Where(x => x.IsFavourited));
            }
            LocalMiscData.SetFavorites(favoriteServers);
        }

        /// <summary>
        /// Rebuilds a response from the local stores. Status and Message are left at their
        /// defaults, so callers cannot tell cached data from remote data by this method's output.
        /// </summary>
        private ResponseRoot<List<ServerGroup>> GetLocalData()
        {
            return new ResponseRoot<List<ServerGroup>>
            {
                Data = LocalServers.GetServerCollection(),
                AvailableProtocols = LocalMiscData.GetAvailableProtocols(),
                EnabledProtocols = LocalMiscData.GetEnabledProtocols(),
                WireguardData = LocalMiscData.GetWireguardData(),
                Product = LocalMiscData.GetProductData(),
            };
        }

        /// <summary>
        /// Reads Windows product name, display version and build from the registry. A missing key
        /// or product name, or any exception, yields "Unidentified".
        /// </summary>
        private string GetOSDetails()
        {
            try
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
                var productName = rk?.GetValue("ProductName")?.ToString();
                var displayversion = rk?.GetValue("DisplayVersion")?.ToString();
                var currentBuild = rk?.GetValue("CurrentBuild")?.ToString();
                rk?.Close();

                if (productName == null)
                { return "Unidentified"; }
                return GetDetailsString(productName, displayversion, currentBuild);
            }
            catch
            {
                return "Unidentified";
            }
        }

        /// <summary>
        /// Joins the non-null parts with underscores and trims stray ones. For example, "Windows 10
        /// Pro", null and "19045" give "Windows 10 Pro_19045". Trim also removes underscores at the
        /// ends of the values themselves.
        /// </summary>
        private string GetDetailsString(string productname, string displayVersion, string osbuild)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (productname != null)
            {
                stringBuilder.Append(productname).Append('_');
            }
            if (displayVersion != null)
            {
                stringBuilder.Append(displayVersion).Append('_');
            }
            if (osbuild != null)
            {
                stringBuilder.Append(osbuild);
            }
            return stringBuilder.ToString().Trim('_');
        }

        /// <summary>
        /// Builds the email's local part, an underscore and a local timestamp in month, day, year,
        /// hours, minutes and seconds. Month and day are not zero-padded. A null email gives just
        /// the underscore and timestamp.
        /// </summary>
        private string PreparePlatformToken(string email)
        {
            return email?.Substring(0, email.IndexOf('@')) + "_"
                + DateTime.Now.ToString("MdyyyyHHmmss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The WireGuard protocol upgrade and the server upgrade use the same default content.
        /// </summary>
        private UpgradeData GetDefaultUpgradeData()
        {
            return new UpgradeData()
            {
                UpgradeProtocolData = new UpgradeProtocolData()
                {
                    Wireguard = DefaultUpgradeFeatureData
                },
                UpgradeServerData = DefaultUpgradeFeatureData
            };
        }

        /// <summary>
        /// An expression-bodied property, so each read creates a new object and the two uses above
        /// never share an instance.
        /// </summary>
        private UpgradeFeatureData DefaultUpgradeFeatureData => new UpgradeFeatureData()
        {
            Title = "Upgrade Your Account",
            Text = "Feel the internet freedom with our 550 fastest servers in 60+ locations",
            Url = "https://vpn-provider.example/upgrade?t=ndelyNN7yduAc",
            Features = new AvailableFeatures()
            {
                Title = "Enjoy the premium features",
                List = new List<string>()
                {
                    "Get access to 10 Gbps faster servers",
                    "Unlock more streaming servers",
                    "No cap on P2P servers",
                    "Get access to 40+ Countries, 70 Locations"
                }
            }
        };
        #endregion
    }
}
