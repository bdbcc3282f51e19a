using DalriRen.Common.Enums;
using DalriRen.Common.Helpers;
using DalriRen.Service;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using VPN.Common.EventArgs;
using VPN.Common.Models;
using Xunit;

namespace DalriRen.Tests
{
    /// <summary>
    /// The VPN service as a client's call reaches it: through ServiceHub and the custom commands,
    /// with the fake openvpn.
    /// </summary>
    public class ServiceTests
    {
        [Fact]
        public void HubCallsAndCommandsReachTheVpnManagerAndItsEventsReachTheClients()
        {
            var sent = new List<(string Method, object Args)>();
            Action<string, string, object[]> record = (hub, method, args) => { lock (sent) sent.Add((hub + "." + method, args[0])); };
            HubConnectionContext.MessageSent += record;
            try
            {
                var service = new TestService();
                var properties = VpnTests.OpenVpnProperties(TestEnvironment.FakeOpenVpn("secret"), false);
                var credentials = new Credentials { Username = "demo@example.com", Password = "secret" };

                foreach (var token in new[] { "not-the-token", typeof(Constants).GUID.ToString() })
                {
                    var refused = new ServiceHub { Context = new HubCallerContext(new Request(token), "1") };
                    Assert.Throws<UnauthorizedAccessException>(() => refused.ConnectVpn(properties, credentials));
                }
                Assert.Empty(sent);

                new ServiceHub { Context = new HubCallerContext(new Request(VpnService.AuthToken), "2") }.ConnectVpn(properties, credentials);
                TestEnvironment.WaitFor(() => sent.Any(x => x.Method == "ServiceHub.OnConnected"));
                service.Command(ServiceCommand.DisconnectVpn);

                Assert.Equal(new[] { "ServiceHub.OnConnecting", "ServiceHub.OnConnected", "ServiceHub.OnDisconnected" }, sent.Select(x => x.Method));
                var disconnected = JsonConvert.DeserializeObject<DisconnectedEventArgs>(JsonConvert.SerializeObject(sent[2].Args));
                Assert.True(disconnected.IsRequested);
                Assert.Equal("127.0.0.11", disconnected.Properties.HostAddress);
            }
            finally
            {
                HubConnectionContext.MessageSent -= record;
            }
        }

        private class TestService : VpnService
        {
            public void Command(ServiceCommand command) => OnCustomCommand((int)command);
        }

        private class Request : IRequest, INameValueCollection
        {
            private readonly string token;

            public Request(string token) { this.token = token; }

            public INameValueCollection Headers => this;
            public string this[string key] => key == "AuthToken" ? token : null;
        }
    }
}
