/*
 * Fetches the caller's location from Constants.LocationUrl as a Location, using RemoteBase's
 * unauthenticated GET helper. It returns null whenever the request or parsing throws.
 */
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IRemoteData;
using DalriRen.Common.Models;
using System;
using System.Threading.Tasks;
using DalriRen.Common.Helpers;

namespace DalriRen.Data.Remote
{
    public class RemoteLocation : RemoteBase, IRemoteLocation
    {
        #region Variables     
        private string FetchLocationUrl => Constants.LocationUrl;

        #endregion
        public async Task<Location> FetchLocation()
        {
            try
            {
                return await GetJsonAsync<Location>(FetchLocationUrl);
            }
            catch
            {
                return null;
            }
        }
    }
}
