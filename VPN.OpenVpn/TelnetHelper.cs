/*
 * Picks a free local TCP port for the management connection. It checks a primary range and then a
 * fallback range against the machine's active TCP listeners, and returns the first free port or 0
 * when none is free.
 */
namespace VPN.OpenVpn
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.NetworkInformation;

    internal static class TelnetHelper
    {
        private const string PortRange = "31749-31753";
        private const string FallBackPortRange = "9040-9049";

        internal static int GetAvailablePort()
        {
            var port = GetAvailablePort(GetPortRangeList(PortRange));
            if (port == 0)
            {
                port = GetAvailablePort(GetPortRangeList(FallBackPortRange));
            }
            return port;
        }

        /// <summary>
        /// A port whose check throws is skipped rather than ending the search.
        /// </summary>
        private static int GetAvailablePort(IEnumerable<int> portList)
        {
            if (portList == null || !portList.Any())
            {
                return 0;
            }
            foreach (var item in portList)
            {
                try
                {
                    if (!IsPortBusy(item))
                        return item;
                }
                catch { }
            }
            return 0;
        }

        /// <summary>
        /// Matches on port number only, whatever the listener's address. The result reflects the
        /// moment of the call, so the port can be taken before the tunnel program binds it.
        /// </summary>
        private static bool IsPortBusy(int port)
        {
            var ipEndPoints = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();
            if (ipEndPoints == null || ipEndPoints.Length == 0)
                return false;
            for (int i = 0; i < ipEndPoints.Length; i++)
            {
                if (ipEndPoints[i].Port == port)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Both ends are inclusive, so "9040-9049" gives 10 ports, 9040 to 9049. A string without
        /// '-' makes First and Last the same, giving one port.
        /// </summary>
        private static IEnumerable<int> GetPortRangeList(string portRange)
        {
            var ports = portRange.Split('-');
            int first = int.Parse(ports.First());
            int last = int.Parse(ports.Last());
            return Enumerable.Range(first, last - first + 1);
        }
    }
}
