using DalriRen.Common.Enums;
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.IDiagnostics;
using DalriRen.Common.Interfaces.IDispatcher;
using DalriRen.Common.Interfaces.IFileInfo;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using DalriRen.DependencyInjection;
using DalriRen.ViewModel;
using DalriRen.Views;
using System;
using System.Windows;

namespace DalriRen
{
    /// <summary>
    /// Builds the program: DI with the views, the UI dispatcher and the file dialog, the local
    /// database, then the main window with the splash screen as its first child.
    /// </summary>
    public partial class App : Application
    {
        public App(bool mainHide)
        {
            MainHide = mainHide;
        }

        private bool MainHide { get; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            DI.Initialize(
                DI.Map<IMainView, MainView>(),
                DI.Map<IHomeView, HomeView>(DependencyLife.Transient),
                DI.Map<ILoginView, LoginView>(DependencyLife.Transient),
                DI.Map<ISignUpView, SignUpView>(DependencyLife.Transient),
                DI.Map<ICountriesView, CountriesView>(DependencyLife.Transient),
                DI.Map<IServersListView, ServersListView>(DependencyLife.Transient),
                DI.Map<ISearchableServersListView, SearchableServersListView>(DependencyLife.Transient),
                DI.Map<ISmartConnectSearchableServersListView, SmartConnectSearchableListView>(DependencyLife.Transient),
                DI.Map<IServersView, ServersView>(DependencyLife.Transient),
                DI.Map<ISmartConnectView, SmartConnectView>(DependencyLife.Transient),
                DI.Map<IRecommendedListView, RecommendedListView>(DependencyLife.Transient),
                DI.Map<ISettingsView, SettingsView>(DependencyLife.Transient),
                DI.Map<ISettingView, SettingView>(DependencyLife.Transient),
                DI.Map<ISplashView, SplashView>(DependencyLife.Transient),
                DI.Map<ISplitTunnellingView, SplitTunnellingView>(DependencyLife.Transient),
                DI.Map<IAddFeedbackView, AddFeedBack>(DependencyLife.Transient),
                DI.Map<IUpgradeAccountView, UpgradeAccountView>(DependencyLife.Transient),
                DI.Map<INotificationView, NotificationView>(DependencyLife.Transient),
                DI.Map<IDialogView, DialogView>(DependencyLife.Transient),
                DI.Map<IDispatcher, WpfDispatcher>(),
                DI.Map<IFileDialog, FileDialog>(DependencyLife.Transient));
            DispatcherUnhandledException += (sender, args) => IoC.Get<IAppCenterManager>().TrackError(args.Exception);

            // The settings store creates the data folder that the database lives in.
            var localMiscData = IoC.Get<ILocalMiscData>();
            try
            {
                SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_e_sqlite3());
                DBController.Initialize();
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }

            var main = IoC.Get<IMainViewModel>();
            var mainView = (MainView)((BaseViewModel)main).View;
            MainWindow = mainView;
            mainView.NotifyIcon.TrayMouseDoubleClick += (sender, args) =>
            {
                mainView.Show();
                mainView.Activate();
            };
            if (MainHide || localMiscData.GetIsMinimizeOnStartupLaunch())
                mainView.NotifyIcon.ForceCreate(false);
            else
                mainView.Show();

            var splash = IoC.Get<ISplashViewModel>();
            main.CurrentChild = splash;
            TaskHelper.ExecuteAsync(splash.Initialize);
        }
    }
}
