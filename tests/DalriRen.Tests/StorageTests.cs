using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.IDataFetcher;
using DalriRen.Common.Models;
using DalriRen.Data.Local;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace DalriRen.Tests
{
    public class StorageTests
    {
        private static string LocalDataFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DalriRen", "localdata.xml");

        public StorageTests()
        {
            TestEnvironment.SignOut();
        }

        [Fact]
        public void StoredValuesSurviveAReloadAndThePasswordIsStoredEncrypted()
        {
            new UserStorage().SetToken("token-1");
            new UserStorage().SetUserInfo(new UserInfo { Name = "Ann", Email = "ann@example.com" });
            new UserStorage().SetPassword("pass word");
            new ServersStorage().SetServerCollection(new List<ServerGroup> { new ServerGroup { Name = "Servers", Servers = new List<Server> { new Server { Id = 7, ServerName = "de-1", Protocol = "UDP" } } } });
            var misc = new MiscStorage();
            misc.SetSelectedProtocol("WG");
            misc.SetIKSStatus(true);
            misc.SetSmartConnectServer(new SmartServer { ServerName = "nl-1", Ip = "10.0.0.1", Distance = 12.5 });
            misc.SetSplitTunnelingApps(new TunnelingApp { Name = "Browser", CompleteExePath = "/opt/browser", ImageSource = new byte[] { 137, 80, 78, 71 }, IsSelected = true });
            misc.SetSSIDTrustedData(new SetTrustedLocation { ssid = "home", isTrusted = true });

            Assert.StartsWith(TestEnvironment.Folder, LocalDataFile);
            Assert.DoesNotContain("pass word", File.ReadAllText(LocalDataFile));
            Reload.FromFile();

            var user = new UserStorage();
            Assert.Equal("token-1", user.GetToken());
            Assert.Equal("ann@example.com", user.GetUserInfo().Email);
            Assert.Equal("pass word", user.GetPassword());
            Assert.Equal(7, new ServersStorage().GetServerCollection()[0].Servers[0].Id);
            misc = new MiscStorage();
            Assert.Equal("WG", misc.GetSelectedProtocol());
            Assert.True(misc.GetIKSStatus());
            Assert.Equal(12.5, Assert.IsType<SmartServer>(misc.GetSmartConnectServer()).Distance);
            var app = Assert.Single(misc.GetSplitTunnelingApps());
            Assert.Equal("/opt/browser", app.CompleteExePath);
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, app.ImageSource);
            Assert.Equal("home", Assert.Single(misc.GetSSIDTrustedData()).ssid);
        }

        [Fact]
        public void AMissingOrMalformedFileGivesDefaults()
        {
            new UserStorage().SetToken("token-2");
            File.WriteAllText(LocalDataFile, "<Settings><Token>token-2");
            Reload.FromFile();
            Assert.Null(new UserStorage().GetToken());

            new UserStorage().SetToken("token-3");
            File.Delete(LocalDataFile);
            Reload.FromFile();
            Assert.Null(new UserStorage().GetToken());
            Assert.Empty(new MiscStorage().GetSplitTunnelingApps());
            Assert.True(File.Exists(LocalDataFile));
        }

        [Fact]
        public async Task AFailedServerRefreshReturnsTheCachedServersAndProtocols()
        {
            new ServersStorage().SetServerCollection(new List<ServerGroup> { new ServerGroup { Name = "Servers", Servers = new List<Server> { new Server { ServerName = "cached" } } } });
            new MiscStorage().SetAvailableProtocols(new List<string> { "UDP", "WG" });

            var response = await IoC.Get<IServersFetcher>().GetAllServers();

            Assert.False(response.Status);
            Assert.Equal("cached", response.Data[0].Servers[0].ServerName);
            Assert.Equal(new[] { "UDP", "WG" }, response.AvailableProtocols);
        }

        /// <summary>
        /// Drops the shared in-memory settings so the next storage reads the file again.
        /// </summary>
        private class Reload : StorageBase
        {
            public static void FromFile()
            {
                Settings = null;
                new Reload();
            }
        }
    }
}
