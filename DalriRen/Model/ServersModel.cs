/*
 * Describes one server entry with location, connection and display fields, and adds static lookups
 * over the shared lists held in GlobalModels. The all-servers list answers id and protocol
 * queries, the fastest list answers best-server picks, and the favourites list answers favourite
 * queries. Several list lookups return null rather than an empty list when their source list is
 * empty, so callers must check for null.
 */
using DalriRen.Model.Location;
using DalriRen.ModelView;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DalriRen.Model
{
    public class ServersModel
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public string Dns { get; set; }
        public string Iso { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public string FavoriteImage { get; set; }
        public bool IsFavorite { get; set; }
        public int? Protocol { get; set; }
        public string Continent { get; set; }
        public string Country { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string Ip { get; set; }
        public string Port { get; set; }
        public string RemoteId { get; set; }
        public string Ipsec { get; set; }
        public string TrialImage { get; set; }
        public bool IsTrail { get; set; }
        public bool Active { get; set; }
        public string Flag { get; set; }
        public int Error { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Returns every entry with this Id, or an empty list when none match.
        /// </summary>
        public static List<ServersModel> GetServersById(int id)
        {
            return GlobalModels.ObjServers.Where(item => item.Id.Equals(id)).ToList();
        }

        /// <summary>
        /// Takes no id and returns the first entry of the fastest list, or null when that list is
        /// empty.
        /// </summary>
        public static ServersModel GetServersById()
        {
            return GlobalModels.LstFastestServers.FirstOrDefault();
        }

        public static ServersModel GetServerById(int id)
        {
            return (GlobalModels.ObjServers.Where(item => item.Id.Equals(id)).FirstOrDefault());
        }

        public static List<ServersModel> GetServerByProtocol(int proto)
        {
            if (GlobalModels.ObjServers.Count > 0)
            {
                // Sorting on the bool descending puts favourites first; a server whose Protocol is
                // null never equals proto.
                return GlobalModels.ObjServers.Where(a => a.Protocol == proto).OrderByDescending(a => a.IsFavorite).ToList();
            }
            return null;
        }

        public static List<ServersModel> ServerByProtocol(int proto)
        {
            if (GlobalModels.LstFavouriteServers.Count > 0)
            {
                // Filters on both protocol and the IsFavorite flag, so entries in the favourites
                // list whose flag is false are dropped.
                return GlobalModels.LstFavouriteServers.Where(a => a.Protocol == proto && a.IsFavorite).ToList();
            }
            return null;
        }

        /// <summary>
        /// Matches names that contain the text in any letter case, e.g. "ger" matches "Germany"; an
        /// empty text matches every entry.
        /// </summary>
        public static List<ServersModel> SearchCountry(IEnumerable<ServersModel> lst, string name)
        {

            return (from sublist in lst
                    select sublist
                    into sc
                    where sc.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0
                    select sc).ToList();
        }

        /// <summary>
        /// Applies the protocol filter without the IsFavorite check and returns the list typed as a
        /// non-generic IEnumerable.
        /// </summary>
        public static IEnumerable GetFavouriteServerByProtocol(int proto)
        {
            if (GlobalModels.LstFavouriteServers.Count > 0)
            {                
                return GlobalModels.LstFavouriteServers.Where(a => a.Protocol == proto).ToList();
            }
            return null;
        }

        public static ServersModel GetFastestServerByProtocol(int? proto)
        {
            if (GlobalModels.LstFastestServers.Count > 0)
            {
                // Uses lifted comparison: a null proto picks the first server whose Protocol is
                // also null, and no match yields null.
                return GlobalModels.LstFastestServers.FirstOrDefault(a => a.Protocol == proto);
            }
            return null;
        }
    }
}
