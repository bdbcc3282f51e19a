using DalriRen.Common.Enums;
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Models;
using DalriRen.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VPN.Common.EventArgs;
using Xunit;
using ErrorEventArgs = VPN.Common.EventArgs.ErrorEventArgs;

namespace DalriRen.Tests
{
    /// <summary>
    /// HomeViewModel dialling through the service connection (a test double) and following its events.
    /// </summary>
    public class HomeTests
    {
        [Fact]
        public async Task ConnectFollowsTheServerAndTheStoredSettings()
        {
            await TestEnvironment.SignIn();
            var misc = IoC.Get<ILocalMiscData>();
            misc.SetSelectedProtocol("WG");
            misc.SetSplitTunnellingStatus(true);
            misc.SetSplitTunnelingApps(new TunnelingApp { CompleteExePath = "/opt/browser", IsSelected = true }, new TunnelingApp { CompleteExePath = "/opt/mail", IsSelected = false });
            misc.SetIKSStatus(true);
            misc.SetEnableAdBlock(true);
            var servers = IoC.Get<ILocalServers>().GetServerCollection()[0].Servers;
            var home = (HomeViewModel)IoC.Get<IHomeViewModel>();

            home.ConnectVpn(servers.First(x => x.Protocol == "UDP"));
            var (properties, credentials) = TestEnvironment.Vpn.Connects.Last();
            Assert.Equal("UDP", properties.Protocol);
            Assert.Equal("127.0.0.11", properties.HostAddress);
            Assert.Equal(1194, properties.RPort);
            Assert.Equal("10.8.0.1", properties.AdBlockDNS);
            Assert.True(properties.IsSplitTunnelingEnabled);
            Assert.Equal(new[] { "/opt/browser" }, properties.SplitTunnelingApps);
            Assert.True(properties.IsIKSEnabled);
            Assert.Equal(TestEnvironment.Email, credentials.Username);
            Assert.Equal(TestEnvironment.Password, credentials.Password);
            Assert.Equal(VpnStateUI.Connecting, home.VpnStateUI);

            misc.SetEnableAdBlock(false);
            home.ConnectVpn(servers.First(x => x.Protocol == "WG"));
            properties = TestEnvironment.Vpn.Connects.Last().Properties;
            Assert.Equal("WG", properties.Protocol);
            Assert.Equal("8.8.8.8", properties.AdBlockDNS);
            Assert.Equal(servers.First(x => x.Protocol == "WG").WgKey, properties.WireGuardKey);
            Assert.Equal(misc.GetWireguardData().Key, properties.InterfaceKey);
            Assert.Equal(misc.GetWireguardData().Ip, properties.InterfaceIP);
        }

        [Fact]
        public async Task HomeShowingFillsRecentSmartAndFavouritesFromTheStore()
        {
            TestEnvironment.SignOut();
            await TestEnvironment.SignIn();
            var misc = IoC.Get<ILocalMiscData>();
            misc.SetSelectedProtocol("Auto");
            var berlin = IoC.Get<ILocalServers>().GetServerCollection()[0].Servers[1];
            misc.SetFavorites(new List<Server> { berlin });
            var home = (HomeViewModel)IoC.Get<IHomeViewModel>();
            var recommended = (RecommendedListViewModel)home.RecommendedList;

            ((FakeView)home.View).Load();
            Assert.Empty(recommended.RecentLocationList);
            Assert.Equal(berlin.ServerName, Assert.Single(IoC.Get<IFavoriteServersViewModel>().ServerList).ServerName);
            TestEnvironment.WaitFor(() => recommended.SmartServerList?.Count > 0);
            Assert.Equal("Germany", Assert.Single(recommended.SmartServerList).Country);
        }

        [Fact]
        public async Task ALocationWithoutACountryIsFetchedAgainAFewTimesOnly()
        {
            await TestEnvironment.SignIn();
            var requests = 0;
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + TestEnvironment.FreePort() + "/");
            listener.Start();
            _ = Task.Run(async () =>
            {
                var body = Encoding.UTF8.GetBytes("{\"status\":\"fail\",\"message\":\"private range\"}");
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    Interlocked.Increment(ref requests);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            try
            {
                Environment.SetEnvironmentVariable("DALRIREN_LOCATION_URL", listener.Prefixes.First());
                ((RecommendedListViewModel)IoC.Get<IRecommendedListViewModel>()).Initialize();
                await Task.Delay(2000);
                Assert.InRange(requests, 4, 8);
            }
            finally
            {
                Environment.SetEnvironmentVariable("DALRIREN_LOCATION_URL", TestEnvironment.Api.LocationUrl);
                listener.Close();
            }
        }

        [Fact]
        public async Task TheServiceEventsDriveTheState()
        {
            await TestEnvironment.SignIn();
            var misc = IoC.Get<ILocalMiscData>();
            misc.SetRedialOnDrop(true);
            var server = IoC.Get<ILocalServers>().GetServerCollection()[0].Servers[2];
            var home = (HomeViewModel)IoC.Get<IHomeViewModel>();
            home.ConnectVpn(server);
            var properties = TestEnvironment.Vpn.Connects.Last().Properties;

            home.OnConnected(new ConnectedEventArgs(properties));
            Assert.Equal(VpnStateUI.Connected, home.VpnStateUI);
            Assert.Equal(server.ServerName, misc.GetLastConnectedServer().ServerName);

            var dials = TestEnvironment.Vpn.Connects.Count;
            home.OnDisconnected(new DisconnectedEventArgs(properties, false, false));
            Assert.Equal(dials + 1, TestEnvironment.Vpn.Connects.Count);
            Assert.Equal(VpnStateUI.Connecting, home.VpnStateUI);

            home.OnDialError(new ErrorEventArgs(properties, "AUTH_FAILED"));
            Assert.Equal(VpnStateUI.Disconnected, home.VpnStateUI);
            Assert.Equal("Connection failed: AUTH_FAILED", Assert.Single(FakeView.Dialogs));
        }
    }
}
