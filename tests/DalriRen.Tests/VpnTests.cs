using System;
using System.IO;
using System.Reflection;
using VPN;
using VPN.Common.EventArgs;
using VPN.Common.Models;
using Xunit;
using ErrorEventArgs = VPN.Common.EventArgs.ErrorEventArgs;

namespace DalriRen.Tests
{
    /// <summary>
    /// The VPN engine through VpnManager, as the service calls it. A manager done with is not
    /// finalized: ~VpnManager stops every process named openvpn, the next test's fake too.
    /// </summary>
    public class VpnTests
    {
        public VpnTests()
        {
            TestEnvironment.Ensure();
        }

        public static VpnProperties OpenVpnProperties(string openVpnExePath, bool split) => new VpnProperties
        {
            HostAddress = "127.0.0.11",
            Protocol = "UDP",
            RPort = 1194,
            OpenVpnExePath = openVpnExePath,
            CaFilePath = "ca.crt",
            TlsFilePath = "ta.key",
            LogFilePath = "openvpn.log",
            StatusFilePath = "openvpn.status",
            AdBlockDNS = "10.8.0.1",
            IsSplitTunnelingEnabled = split,
            SplitTunnelingApps = new[] { "/opt/browser" }
        };

        [Fact]
        public void OpenVpnSignsInConnectsAndDisconnectsWithArgumentsFromTheProperties()
        {
            var exe = TestEnvironment.FakeOpenVpn("se cret\"\\");
            var events = new EventRecorder();
            var manager = new VpnManager(events, "DalriRen");

            manager.ConnectVpn(OpenVpnProperties(exe, true), new Credentials { Username = "demo@example.com", Password = "se cret\"\\" });
            events.Wait<ConnectedEventArgs>("OnConnected");
            manager.DisconnectVpn();
            GC.SuppressFinalize(manager);

            Assert.Equal(new[] { "OnConnecting", "OnConnected", "OnDisconnected" }, events.Names);
            Assert.True(events.Wait<DisconnectedEventArgs>("OnDisconnected").IsRequested);
            var args = File.ReadAllText(Path.Combine(Path.GetDirectoryName(exe), "openvpn.args"));
            Assert.Contains("--remote 127.0.0.11 --proto udp --port 1194", args);
            Assert.Contains("--dhcp-option DNS 10.8.0.1", args);
            Assert.Contains("--pull-filter ignore redirect-gateway --route 0.0.0.0 0.0.0.0 vpn_gateway 9999 --route vpn_gateway 255.255.255.255 net_gateway", args);
        }

        [Fact]
        public void OpenVpnWithAWrongPasswordEndsInADialErrorWithTheReply()
        {
            var exe = TestEnvironment.FakeOpenVpn("secret");
            var events = new EventRecorder();
            var manager = new VpnManager(events);

            manager.ConnectVpn(OpenVpnProperties(exe, false), new Credentials { Username = "demo@example.com", Password = "wrong" });

            Assert.Contains("AUTH_FAILED", events.Wait<ErrorEventArgs>("OnDialError").Message);
            GC.SuppressFinalize(manager);
            Assert.Contains("--route 0.0.0.0 0.0.0.0", File.ReadAllText(Path.Combine(Path.GetDirectoryName(exe), "openvpn.args")));
            Assert.Equal(new[] { "OnConnecting", "OnDialError" }, events.Names);
        }

        [Fact]
        public void OpenVpnThatEndsWhileDialingEndsInADialError()
        {
            var events = new EventRecorder();
            var manager = new VpnManager(events);

            manager.ConnectVpn(OpenVpnProperties(TestEnvironment.FakeOpenVpn(null), false), new Credentials { Username = "demo@example.com", Password = "secret" });

            Assert.Contains("FATAL", events.Wait<ErrorEventArgs>("OnDialError").Message);
            GC.SuppressFinalize(manager);
            Assert.Equal(new[] { "OnConnecting", "OnDialError" }, events.Names);
        }

        [Fact]
        public void OpenVpnCancelledBeforeTheServerAnswersEndsInOnCancelledAlone()
        {
            var events = new EventRecorder();
            var manager = new VpnManager(events);

            manager.ConnectVpn(OpenVpnProperties(TestEnvironment.FakeOpenVpn("secret", true), false), new Credentials { Username = "demo@example.com", Password = "secret" });
            System.Threading.Thread.Sleep(1000);
            manager.CancelVpnConnection();
            System.Threading.Thread.Sleep(2000);

            GC.SuppressFinalize(manager);
            Assert.Equal(new[] { "OnConnecting", "OnCancelled" }, events.Names);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void WireGuardDialWritesTheConfigurationThePropertiesDescribe(bool split)
        {
            var conf = Path.Combine(TestEnvironment.Folder, Guid.NewGuid().ToString("N"), "DalriRenWireGuard.conf");
            Directory.CreateDirectory(Path.GetDirectoryName(conf));
            var events = new EventRecorder();
            var manager = new VpnManager(events, "DalriRen");

            manager.ConnectVpn(new VpnProperties
            {
                HostAddress = "127.0.0.11",
                Protocol = "WG",
                WireGuardExePath = Path.Combine(TestEnvironment.Folder, "wireguard"),
                WireGuardConfigFilePath = conf,
                InterfaceKey = "interface-key",
                InterfaceIP = "10.66.0.2",
                WireGuardKey = "server-key",
                AdBlockDNS = "10.8.0.1",
                IsSplitTunnelingEnabled = split
            }, null);

            var text = File.ReadAllText(conf);
            Assert.Contains("PrivateKey = interface-key", text);
            Assert.Contains("Address = 10.66.0.2/32", text);
            Assert.Contains("DNS = 10.8.0.1", text);
            Assert.Contains("PublicKey = server-key", text);
            Assert.Contains("Endpoint = 127.0.0.11:51820", text);
            Assert.Equal(split, text.Contains("Table = off"));

            // An address change of another adapter while dialing is no drop; a cancel takes the
            // configuration and its private key off the disk.
            var config = typeof(VpnManager).GetProperty("ActiveVpnConfig", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
            config.GetType().GetMethod("NetworkChange_NetworkAddressChanged", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(config, new object[] { null, EventArgs.Empty });
            manager.CancelVpnConnection();
            Assert.False(File.Exists(conf));
            Assert.Equal(new[] { "OnConnecting", "OnCancelled" }, events.Names);
        }

        [Fact]
        public void WhatCannotDialEndsInADialErrorAndAListenerIsRequired()
        {
            var events = new EventRecorder();
            var manager = new VpnManager(events);

            manager.ConnectVpn(new VpnProperties { HostAddress = "127.0.0.11", Protocol = "AUTO" }, new Credentials { Username = "a", Password = "b" });
            manager.ConnectVpn(OpenVpnProperties(TestEnvironment.FakeOpenVpn("secret"), false), null);
            manager.ConnectVpn(null, null);

            Assert.Equal(new[] { "OnConnecting", "OnDialError", "OnConnecting", "OnDialError", "OnDialError" }, events.Names);
            Assert.Throws<Exception>(() => new VpnManager(null));
        }
    }
}
