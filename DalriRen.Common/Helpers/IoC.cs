using System;

namespace DalriRen.Common.Helpers
{
    /// <summary>
    /// Holds the service provider that DI.Initialize builds, for look-ups from anywhere in the app.
    /// </summary>
    public static class IoC
    {
        private static IServiceProvider Services { get; set; }

        public static void InitServices(IServiceProvider services)
        {
            Services = services;
        }

        /// <summary>
        /// Gives null when the type is not registered, or before the provider is set.
        /// </summary>
        public static T Get<T>() where T : class
        {
            return Services?.GetService(typeof(T)) as T;
        }
    }
}
