using DalriRen.Common.Enums;
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.IDispatcher;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using DalriRen.DependencyInjection;
using DalriRen.ViewModel.SignalR;
using ProviderApi;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using VPN.Common.EventArgs;
using VPN.Common.Interfaces;
using VPN.Common.Models;
using Xunit;
using ErrorEventArgs = VPN.Common.EventArgs.ErrorEventArgs;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalriRen.Tests
{
    /// <summary>
    /// One environment for the whole run, built as App builds it: local data in a temporary
    /// folder, the API stand-in on a free port with the address settings pointing at it, and
    /// DI.Initialize with test doubles for the views, the dispatcher and the service connection.
    /// </summary>
    public static class TestEnvironment
    {
        public const string Email = "demo@example.com";
        public const string Password = "demo-password";

        static TestEnvironment()
        {
            Folder = Path.Combine(Path.GetTempPath(), "dalriren-tests-" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
            Environment.SetEnvironmentVariable("LOCALAPPDATA", Folder);

            // Mono closes its network-change socket when the last handler goes, and closes the same
            // descriptor again when that socket's handle is finalized, which can close a file or
            // socket opened since. One handler kept for the whole run keeps that socket open.
            System.Net.NetworkInformation.NetworkChange.NetworkAddressChanged += (sender, e) => { };

            Api = new ApiServer(FreePort());
            Api.Start();
            Environment.SetEnvironmentVariable("DALRIREN_API_URL", Api.ApiUrl);
            Environment.SetEnvironmentVariable("DALRIREN_LOCATION_URL", Api.LocationUrl);
            Environment.SetEnvironmentVariable("DALRIREN_CHECK_URL", Api.Root + "/");

            var views = new[] { typeof(IHomeView), typeof(ILoginView), typeof(ISignUpView), typeof(ISplitTunnellingView), typeof(IAddFeedbackView),
                typeof(IUpgradeAccountView), typeof(IServersListView), typeof(ICountriesView), typeof(ISearchableServersListView),
                typeof(ISmartConnectSearchableServersListView), typeof(IServersView), typeof(ISmartConnectView), typeof(ISettingsView),
                typeof(ISettingView), typeof(ISplashView), typeof(INotificationView), typeof(IRecommendedListView), typeof(IDialogView) };
            var mappings = new List<Common.Interfaces.IMapping.IMapping> { DI.Map<IMainView, FakeView>(), DI.Map<IDispatcher, FakeDispatcher>(), DI.Map<SignalRClient, FakeVpnService>() };
            foreach (var view in views)
                mappings.Add(new ViewMapping(view));
            DI.Initialize(mappings.ToArray());
        }

        public static string Folder { get; }
        public static ApiServer Api { get; }
        public static FakeVpnService Vpn => (FakeVpnService)IoC.Get<SignalRClient>();

        /// <summary>
        /// Touching this runs the static set-up.
        /// </summary>
        public static void Ensure()
        {
            FakeView.Dialogs.Clear();
        }

        public static async Task SignIn()
        {
            Ensure();
            var response = await IoC.Get<Common.Interfaces.IDataFetcher.IServersFetcher>().AuthenticateAndGetAllSevers(Email, Password);
            Assert.True(response.Status, response.Message);
        }

        public static void SignOut()
        {
            Ensure();
            IoC.Get<ILocalUserData>().ClearAll();
        }

        public static void WaitFor(Func<bool> condition, int seconds = 20)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                if (stopwatch.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException();
                System.Threading.Thread.Sleep(50);
            }
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A copy of the fake openvpn in a folder of its own, executable, with the password it takes.
        /// </summary>
        public static string FakeOpenVpn(string password, bool silent = false)
        {
            Environment.SetEnvironmentVariable("FAKE_OPENVPN_PASSWORD", password);
            Environment.SetEnvironmentVariable("FAKE_OPENVPN_SILENT", silent ? "1" : null);
            var folder = Directory.CreateDirectory(Path.Combine(Folder, Guid.NewGuid().ToString("N"))).FullName;
            var path = Path.Combine(folder, "openvpn");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Fakes", "openvpn"), path);
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            return path;
        }

        private class ViewMapping : Common.Interfaces.IMapping.IMapping
        {
            public ViewMapping(Type baseType) { BaseType = baseType; }
            public Type BaseType { get; }
            public Type Type => typeof(FakeView);
            public DependencyLife DependencyLife => DependencyLife.Transient;
        }
    }

    /// <summary>
    /// Stands for every WPF view: it records the dialogs shown and the notifications.
    /// </summary>
    public class FakeView : IMainView, IHomeView, ILoginView, ISignUpView, ISplitTunnellingView, IAddFeedbackView, IUpgradeAccountView,
        ICountriesView, ISearchableServersListView, ISmartConnectSearchableServersListView, IServersView, ISmartConnectView,
        ISettingsView, ISettingView, ISplashView, INotificationView, IRecommendedListView
    {
        public static List<string> Dialogs { get; } = new List<string>();

        public event EventHandler OnLoaded;
        public event CancelEventHandler OnWindowClosing;
        public IViewModel Context { get; set; }
        public bool PasswordCleared { get; private set; }

        public bool? ShowDialog(bool selfClose = false)
        {
            var dialog = Context as IDialogViewModel;
            lock (Dialogs)
                Dialogs.Add(dialog?.Header + ": " + dialog?.Body);
            return true;
        }

        public void Load() => OnLoaded?.Invoke(this, EventArgs.Empty);
        public bool? ShowDialog() => true;
        public void ClearPassword() => PasswordCleared = true;
        public void SetOwner(IView view) { }
        public void Close(bool result) { }
        public void Close() { }
        public void Hide() { }
        public void DragMove() { }
        public bool ShowFeedbackPopup() => true;
        public void ShowNotification(IView notificationView, int? timeout = null) { }
        public void CloseNotification() { }
    }

    public class FakeDispatcher : IDispatcher
    {
        public Task InvokeAsync(Action action)
        {
            action();
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Stands for the service connection: it keeps what the app asked the VPN manager to do.
    /// </summary>
    public class FakeVpnService : SignalRClient, IVpnManager
    {
        public List<(VpnProperties Properties, Credentials Credentials)> Connects { get; } = new List<(VpnProperties, Credentials)>();
        public int Disconnects { get; private set; }

        void IVpnManager.ConnectVpn(VpnProperties vpnProperties, Credentials credentials) => Connects.Add((vpnProperties, credentials));
        void IVpnManager.DisconnectVpn() => Disconnects++;
        void IVpnManager.CancelVpnConnection() => Disconnects++;
        void IVpnManager.AddSplitTunnelingApplications(string[] applicationNames) { }
        void IVpnManager.RemoveSplitTunnelingApplications(string[] applicationNames) { }
        void IVpnManager.DisableIKS() { }
    }

    /// <summary>
    /// A listener that keeps the events in order and lets a test wait for one.
    /// </summary>
    public class EventRecorder : IEventListener
    {
        private readonly List<(string Name, System.EventArgs Args)> events = new List<(string, System.EventArgs)>();

        public List<string> Names { get { lock (events) return events.ConvertAll(x => x.Name); } }

        public T Wait<T>(string name, int seconds = 20) where T : System.EventArgs
        {
            var stopwatch = Stopwatch.StartNew();
            while (stopwatch.Elapsed.TotalSeconds < seconds)
            {
                lock (events)
                {
                    var found = events.Find(x => x.Name == name);
                    if (found.Name != null)
                        return (T)found.Args;
                }
                System.Threading.Thread.Sleep(50);
            }
            throw new TimeoutException(name + " not raised; got " + string.Join(", ", Names));
        }

        public void Add(string name, System.EventArgs args) { lock (events) events.Add((name, args)); }

        public void OnConnecting(ConnectingEventArgs e) => Add(nameof(OnConnecting), e);
        public void OnConnected(ConnectedEventArgs e) => Add(nameof(OnConnected), e);
        public void OnStateChanged(StateChangedEventArgs e) => Add(nameof(OnStateChanged), e);
        public void OnDisconnected(DisconnectedEventArgs e) => Add(nameof(OnDisconnected), e);
        public void OnCancelled(DisconnectedEventArgs e) => Add(nameof(OnCancelled), e);
        public void OnDialError(ErrorEventArgs e) => Add(nameof(OnDialError), e);
    }
}
