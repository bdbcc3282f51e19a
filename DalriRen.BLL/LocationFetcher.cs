/*
 * Returns the user's location by passing straight through to the remote location service. The
 * constructor stores both injected services, and FetchLocation reads only the remote one.
 */
using DalriRen.Common.Interfaces.IDataFetcher;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IRemoteData;
using DalriRen.Common.Models;
using System;
using System.Threading.Tasks;

namespace DalriRen.BLL
{
    public class LocationFetcher : BaseBLL, ILocationFetcher
    {
        private IRemoteLocation RemoteLocation { get; set; }
        private ILocalUserData LocalUserData { get; set; }

        public LocationFetcher(IRemoteLocation remoteLocation, ILocalUserData localUserData)
        {
            RemoteLocation = remoteLocation;
            LocalUserData = localUserData;
        }

        /// <summary>
        /// The awaited result is returned unchanged, and any exception from the remote call reaches
        /// the caller.
        /// </summary>
        public async Task<Location> FetchLocation()
        {
            return await RemoteLocation.FetchLocation();
        }
    }
}
