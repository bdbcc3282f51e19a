/*
 * Sets up App Center with Analytics and Crashes and reports handled errors to it. Initialize turns
 * every service off, starts the SDK on a worker task, sets the user id, then turns them back on.
 * Failures in the wrapped steps are logged, not thrown.
 */
using System;
using System.Threading.Tasks;

using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.IDiagnostics;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace DalriRen.Diagnostics
{
    public class AppCenterManager : IAppCenterManager
    {
        public async Task Initialize(string secret, string userId)
        {
            // Services stay off until the user id is set, so the final call re-enables them for
            // that user.
            await SetEnabledAsync(false);
            await Start(secret);
            AppCenter.SetUserId(userId);
            await SetEnabledAsync(true);
        }

        private static async Task<bool> Start(string secret)
        {
            try
            {
                await Task.Factory.StartNew(delegate
                {
                    AppCenter.Start(secret, typeof(Analytics), typeof(Crashes));
                    AppCenter.LogLevel = Microsoft.AppCenter.LogLevel.Verbose;
                });
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
            // Initialize ignores this result, which is false if the query failed.
            return await IsEnabledAsync();
        }

        private static async Task<bool> IsEnabledAsync()
        {
            try
            {
                return await AppCenter.IsEnabledAsync();
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
            return false;
        }

        private static async Task SetEnabledAsync(bool enabled)
        {
            try
            {
                // An exception here skips the later services and is only logged.
                await AppCenter.SetEnabledAsync(enabled);
                await Analytics.SetEnabledAsync(enabled);
                await Crashes.SetEnabledAsync(enabled);
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
        }

        public void TrackError(Exception exception)
        {
            // Not wrapped in try/catch, so failures reach the caller.
            Crashes.TrackError(exception);
        }
    }
}
