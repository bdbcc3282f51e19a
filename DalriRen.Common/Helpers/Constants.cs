using System;
using System.IO;
using System.Reflection;

namespace DalriRen.Common.Helpers
{
    /// <summary>
    /// Values shared by the app and the VPN service.
    /// </summary>
    public static class Constants
    {
        #region Session

        public static string UrlArgument { get; set; }
        public static string Email { get; set; }
        public static string Password { get; set; }
        public static string PlatformToken { get; set; }
        public static bool HideLatency { get; set; }

        #endregion

        #region Application

        public static Version AppVersion { get; } = typeof(Constants).Assembly.GetName().Version;

        public static string AppPath => Assembly.GetEntryAssembly()?.Location;

        public static string ServiceName => "DalriRenService";

        /// <summary>
        /// The service writes the port of its hub here; the app reads it to connect.
        /// </summary>
        public static string ServicePortFilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DalriRen", "service.port");

        /// <summary>
        /// The service writes the token of its hub, new at each start, here; the app sends it.
        /// </summary>
        public static string ServiceTokenFilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DalriRen", "service.token");

        #endregion

        #region Addresses

        /// <summary>
        /// Each address can be pointed elsewhere (such as the API stand-in on this machine) by its
        /// environment variable; the provider's address is the default.
        /// </summary>
        public static string ApiUrl => Setting("DALRIREN_API_URL", "https://api.vpnprovider.example/v2");

        public static string LocationUrl => Setting("DALRIREN_LOCATION_URL", "http://ip-api.com/json");

        public static string CheckUrl => Setting("DALRIREN_CHECK_URL", "https://www.google.com");

        private static string Setting(string name, string defaultValue)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        #endregion
    }
}
