/*
 * Plain data holder pairing an adapter's name and description with its interface type.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows.Controls;

namespace DalriRen.Utils
{
    public class NetworkInterfaceCard
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public NetworkInterfaceType Type { get; set; }
    }
}
