// STAND-IN: Microsoft.AppCenter, Microsoft.AppCenter.Analytics and Microsoft.AppCenter.Crashes are
// not served by any registry here. This is a plain stand-in for that diagnostics service with only
// the members AppCenterManager (DalriRen.Diagnostics) calls: it keeps the enabled state and user id in memory and
// writes tracked errors to the trace log instead of sending them anywhere.
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public enum LogLevel
    {
        Verbose,
        Debug,
        Info,
        Warn,
        Error,
        Assert,
        None
    }

    public static class AppCenter
    {
        private static bool enabled = true;

        public static LogLevel LogLevel { get; set; } = LogLevel.Assert;

        internal static string UserId { get; private set; }

        internal static bool Started { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            if (string.IsNullOrEmpty(appSecret))
                throw new ArgumentException("An app secret is required.", nameof(appSecret));
            Started = true;
        }

        public static void SetUserId(string userId)
        {
            UserId = userId;
        }

        public static Task<bool> IsEnabledAsync()
        {
            return Task.FromResult(enabled);
        }

        public static Task SetEnabledAsync(bool enabled)
        {
            AppCenter.enabled = enabled;
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        internal static bool Enabled { get; private set; } = true;

        public static Task SetEnabledAsync(bool enabled)
        {
            Enabled = enabled;
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        private static bool enabled = true;

        public static Task SetEnabledAsync(bool enabled)
        {
            Crashes.enabled = enabled;
            return Task.CompletedTask;
        }

        public static void TrackError(Exception exception)
        {
            if (enabled)
                Trace.TraceError("[{0}] {1}", AppCenter.UserId, exception);
        }
    }
}
