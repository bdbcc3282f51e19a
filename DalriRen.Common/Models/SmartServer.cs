using Newtonsoft.Json;
using System;

namespace DalriRen.Common.Models
{
    /// <summary>
    /// A server with its distance in kilometres from the user's location.
    /// </summary>
    public class SmartServer : Server
    {
        public SmartServer()
        {
        }

        public SmartServer(Server server, Location location)
        {
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(server), this);
            Distance = GetDistance(server.Lt, server.Lg, location.Lat, location.Lon);
        }

        public double Distance { get; set; }

        /// <summary>
        /// Great-circle distance by the haversine formula.
        /// </summary>
        private static double GetDistance(double lat1, double lon1, double lat2, double lon2)
        {
            double ToRadians(double degrees) => degrees * Math.PI / 180;
            var dLat = ToRadians(lat2 - lat1);
            var dLon = ToRadians(lon2 - lon1);
            var a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(ToRadians(lat1)) * Math.Cos(ToRadians(lat2)) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }
}
