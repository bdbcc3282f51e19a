/*
 * Fetches app update information with the stored token and account upgrade data with a supplied
 * token, both from the remote updates service.
 */
using DalriRen.Common.Interfaces.IDataFetcher;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IRemoteData;
using DalriRen.Common.Models;
using System;
using System.Threading.Tasks;

namespace DalriRen.BLL
{
    public class UpdateFetcher : BaseBLL, IUpdateFetcher
    {
        private IRemoteUpdates Updates { get; set; }
        private ILocalUserData LocalUserData { get; set; }

        public UpdateFetcher(IRemoteUpdates updates, ILocalUserData localUserData)
        {
            Updates = updates;
            LocalUserData = localUserData;
        }

        /// <summary>
        /// Uses whatever token LocalUserData currently holds, which may be null after a failed
        /// sign-in.
        /// </summary>
        public async Task<AppUpdate> FetchUpdates()
        {
            return await Updates.FetchUpdates(LocalUserData.GetToken());
        }

        /// <summary>
        /// Unwraps the response's Data. A null response returns null, which sign-in then replaces
        /// with built-in defaults.
        /// </summary>
        public async Task<UpgradeData> FetchUpgradeData(string token)
        {
            var response = await Updates.FetchUpgradeData(token);
            if(response != null)
            {
                return response.Data;
            }
            return null;
        }
    }
}
