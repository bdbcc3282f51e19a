/*
 * Builds the application's dependency container once. Initialize chains the private extension
 * methods, which register view models, the SignalR client, business fetchers, local and remote
 * data providers and diagnostics on a new ServiceCollection. It then appends the caller's IMapping
 * objects made by Map, builds the provider and hands it to IoC.InitServices. The static
 * IsInitialized flag makes later Initialize calls return without rebuilding. Because
 * Microsoft.Extensions.DependencyInjection resolves the last registration for a service type,
 * custom mappings added at the end take precedence over built-in ones of the same type.
 */
using DalriRen.BLL;
using DalriRen.Common.Enums;
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.IDataFetcher;
using DalriRen.Common.Interfaces.IDiagnostics;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IMapping;
using DalriRen.Common.Interfaces.IRemoteData;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Models;
using DalriRen.Data.Local;
using DalriRen.Data.Remote;
using DalriRen.Diagnostics;
using DalriRen.ViewModel;
using DalriRen.ViewModel.SignalR;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace DalriRen.DependencyInjection
{
    public static class DI
    {
        /// <summary>
        /// Set only after InitServices returns, so if building the provider throws, a later
        /// Initialize call tries again from a fresh collection.
        /// </summary>
        private static bool IsInitialized { get; set; }
        #region [ Mapping Methods ]

        /// <summary>
        /// fluently- Associate the implementation type with base type
        /// </summary>
        /// <typeparam name="Base">Base Type</typeparam>
        /// <typeparam name="Implementation">Implementation Type</typeparam>
        /// <param name="life">how long the implementation lives</param>
        /// <returns>An IMapping object as output to support chaining of multiple method calls</returns>
        public static IMapping Map<Base, Implementation>(DependencyLife life = DependencyLife.Singleton)
            where Base : class
            where Implementation : class, Base
        {
            // The Implementation : Base constraint catches an unassignable pair at compile time.
            // AddOtherMappings later reads the mapping's BaseType, Type and DependencyLife to
            // register it.
            return new Mapping<Base, Implementation>(life);
        }
        /// <summary>
        /// fluently- Instance type to be mapped
        /// </summary>
        /// <typeparam name="Implementation"></typeparam>
        /// <param name="life">how long the implementation lives</param>
        /// <returns>An IMapping object as output to support chaining of multiple method calls</returns>
        public static IMapping Map<Implementation>(DependencyLife life = DependencyLife.Singleton)
             where Implementation : class
        {
            // AddOtherMappings registers a mapping whose BaseType is null under its own concrete
            // type, so consumers must request that class directly.
            return new Mapping<Implementation>(life);
        }
        #endregion
        #region [ Dependency Method ]
        /// <summary>
        /// This method primarily initializes your application dependencies
        /// You can also map your custom dependencies by providing any number of Mapping objects as input parameters
        /// </summary>
        /// <param name="mappings">Optional- Mapping objects</param>
        public static void Initialize(params IMapping[] mappings)
        {
            // Once initialized, any mappings passed to a later call are ignored and never
            // registered.
            if (IsInitialized) return;

            //building service provider chain
            var services = new ServiceCollection().AddViewModels().AddSignalRClient().AddBLLs().AddLocalDataProviders().AddRemoteDataProviders().AddDiagnostics().AddOtherMappings(mappings);
            // Instances are created when first resolved, not here. Singletons then live as long as
            // this provider, and transients are rebuilt on every resolve.
            IoC.InitServices(services.BuildServiceProvider());

            IsInitialized = true;
        }
        #endregion

        #region [ Internal Methods ]

        private static IServiceCollection AddDiagnostics(this IServiceCollection collection)
        {
            // Singleton, so every consumer shares one diagnostics manager.
            return collection.AddSingleton<IAppCenterManager, AppCenterManager>();
        }

        private static IServiceCollection AddBLLs(this IServiceCollection collection)
        {
            // Transient, so each resolve builds a new fetcher together with any transient data
            // providers it depends on.
            return collection.AddTransient<IServersFetcher, ServersFetcher>().AddTransient<ILocationFetcher, LocationFetcher>().AddTransient<IUpdateFetcher, UpdateFetcher>();
        }
        private static IServiceCollection AddLocalDataProviders(this IServiceCollection collection)
        {
            return collection.AddTransient<ILocalUserData, UserStorage>().AddTransient<ILocalServers, ServersStorage>().AddTransient<ILocalMiscData, MiscStorage>();
        }
        private static IServiceCollection AddRemoteDataProviders(this IServiceCollection collection)
        {
            return collection.AddTransient<IRemoteServers, RemoteServers>().AddTransient<IRemoteLocation, RemoteLocation>().AddTransient<IRemoteUpdates, RemoteUpdates>();
        }
        private static IServiceCollection AddViewModels(this IServiceCollection collection)
        {

            // Singleton view models keep their state for the life of the app, while transient ones
            // such as login, dialog and sign-up start fresh each time they are resolved.
            return collection.AddSingleton<IMainViewModel, MainViewModel>().AddSingleton<IHomeViewModel, HomeViewModel>()
                .AddTransient<ILoginViewModel, LoginViewModel>().AddSingleton<ICountriesViewModel, CountriesViewModel>().AddSingleton<IFavoriteServersViewModel, FavoriteServersViewModel>()
                .AddSingleton<ISearchableServersListViewModel, SearchableServersListViewModel>()
                .AddSingleton<ISmartConnectSearchableServersListViewModel, SmartConnectSearchableServersListViewModel>().AddSingleton<IServersViewModel, ServersViewModel>()
                .AddTransient<IServersListViewModel, ServersListViewModel>().AddSingleton<ISmartConnectViewModel,SmartConnectViewModel>().AddSingleton<IRecommendedListViewModel, RecommendedListViewModel>()
                .AddSingleton<ISettingsViewModel, SettingsViewModel>()
                .AddSingleton<IHelpSettingsViewModel, HelpSettingsViewModel>()
                .AddSingleton<ISettingViewModel, SettingViewModel>()
                .AddTransient<ISplitTunnellingViewModel, SplitTunnellingViewModel>().AddSingleton<IAccountViewModel, AccountViewModel>().AddSingleton<ISplashViewModel, SplashViewModel>().AddTransient<IDialogViewModel, DialogViewModel>().AddTransient<INotificationViewModel, NotificationViewModel>()
                .AddTransient<IUpgradeAccountViewModel, UpgradeAccountViewModel>().AddTransient<IAddFeedBackViewModel, AddFeedBackViewModel>()
                .AddTransient<ISignUpViewModel, SignUpViewModel>()
                .AddTransient<IProductPackageViewModel, ProductPackageViewModel>();

        }

        private static IServiceCollection AddSignalRClient(this IServiceCollection collection)
        {
            // Registered as its own concrete type with no interface, and shared as a single
            // instance.
            return collection.AddSingleton<SignalRClient>();
        }

        private static IServiceCollection AddOtherMappings(this IServiceCollection collection, IMapping[] mappings)
        {
            // Calling Initialize() with no arguments passes an empty array, not null, so the loop
            // simply runs zero times. This check only matters for an explicit null.
            if (mappings == null) return collection;

            foreach (var mapping in mappings)
            {
                var baseType = mapping.BaseType;
                var implementationType = mapping.Type;
                // There is no default branch, so a DependencyLife value outside these three cases
                // adds nothing to the collection.
                switch (mapping.DependencyLife)
                {
                    case DependencyLife.Singleton:
                        {
                            // For example, Map<IFoo, Foo>() registers IFoo as a singleton built
                            // from Foo, while Map<Foo>() registers Foo for itself.
                            collection = (baseType != null) ? collection.AddSingleton(baseType, implementationType) : collection.AddSingleton(implementationType);
                            break;
                        }
                    case DependencyLife.Transient:
                        {
                            collection = (baseType != null) ? collection.AddTransient(baseType, implementationType) : collection.AddTransient(implementationType);
                            break;
                        }
                    case DependencyLife.Scoped:
                        {
                            // This file creates no scope, so a scoped service resolved straight
                            // from the root provider lives as long as that provider.
                            collection = (baseType != null) ? collection.AddScoped(baseType, implementationType) : collection.AddScoped(implementationType);
                            break;
                        }
                }
            }
            return collection;
        }
        #endregion

    }
}
