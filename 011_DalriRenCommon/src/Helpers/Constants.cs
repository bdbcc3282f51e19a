using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DalriRen.Common.Helpers
{
    /// <summary>
    /// Values shared by the app and the VPN service. The fixed Guid is the token the app sends to
    /// the service's hub, so both sides compute the same typeof(Constants).GUID.
    /// </summary>
    [Guid("5D1C6A2E-8F43-4B7A-9C21-3E6F0B9D7A14")]
    public static class Constants
    {
        #region Session

        public static string UrlArgument { get; set; }
        public static string Email { get; set; }
        public static string Password { get; set; }
        public static string PlatformToken { get; set; }
        public static bool checkMS { get; set; }

        #endregion

        #region Application

        public static Version AppVersion { get; } = typeof(Constants).Assembly.GetName().Version;

        public static string AppPath => Assembly.GetEntryAssembly()?.Location;

        public static string ServiceName => "DalriRenService";

        /// <summary>
        /// The service writes the port of its hub here; the app reads it to connect.
        /// </summary>
        public static string ServicePortFilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DalriRen", "service.port");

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
