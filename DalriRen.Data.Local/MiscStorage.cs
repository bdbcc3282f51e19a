using DalriRen.Common.Interfaces;
using DalriRen.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalriRen.Data.Local
{
    /// <summary>
    /// Every getter returns the live object held in the shared static Settings. Changing a returned
    /// list alters the cache without writing the file until some setter saves.
    /// </summary>
    public class MiscStorage : StorageBase, Common.Interfaces.ILocalData.ILocalMiscData
    {
        public List<string> GetAvailableProtocols()
        {
            return Settings.AvailableProtocols;
        }

        public List<string> GetEnabledProtocols()
        {
            return Settings.EnabledProtocols;
        }

        public Product GetProductData()
        {
            return Settings.Product;
        }
        
        public WireguardData GetWireguardData()
        {
            return Settings.WireguardData;
        }

        public string GetSelectedProtocol()
        {
            return Settings.SelectedProtocol;
        }

        public string GetSelectedSmartConnectOption()
        {
            return Settings.SelectedSmartOption;
        }

        public string GetSelectedTheme()
        {
            return Settings.SelectedTheme;
        }

        public string GetSelectedLanguage()
        {
            return Settings.SelectedLanguage;
        }

        /// <summary>
        /// Each setter rewrites the whole settings file, so setting several values means several
        /// full writes.
        /// </summary>
        public void SetAvailableProtocols(List<string> protocols)
        {
            Settings.AvailableProtocols = protocols;
            SaveSettings();
        }

        public void SetEnabledProtocols(List<string> protocols)
        {
            Settings.EnabledProtocols = protocols;
            SaveSettings();
        }

        public void SetProductData(Product product)
        {
            Settings.Product = product;
            SaveSettings();
        }

        public void SetWireguardData(WireguardData wireguardData)
        {
            Settings.WireguardData = wireguardData;
            SaveSettings();
        }

        public void SetSelectedProtocol(string protocol)
        {
            Settings.SelectedProtocol = protocol;
            SaveSettings();
        }

        public void SetSmartConnectOption(string SmartOption)
        {
            Settings.SelectedSmartOption = SmartOption;
            SaveSettings();
        }

        public void SetSelectedTheme(string Theme)
        {
            Settings.SelectedTheme = Theme;
            SaveSettings();
        }

        public void SetSelectedLanguage(string Language)
        {
            Settings.SelectedLanguage = Language;
            SaveSettings();
        }
        public List<Server> GetFavorites()
        {
            return Settings.Favorites;
        }
        public void SetFavorites(List<Server> favorites)
        {
            Settings.Favorites = favorites;
            SaveSettings();
        }
        public Server GetLastConnectedServer()
        {
            return Settings.LasConnectedServer;
        }
        public Server GetSmartConnectServer()
        {
            return Settings.SmartConnectServer;
        }
        public void SetLastConnectedServer(Server serverToConnect)
        {
            Settings.LasConnectedServer = serverToConnect;
            SaveSettings();
        }
        public void SetSmartConnectServer(Server smartServer)
        {
            // The file is written only when the server differs by name or IP, ignoring case; other
            // field changes are not stored. If a server is already stored, smartServer must not be
            // null.
            var oldServer = GetSmartConnectServer();

            if (oldServer == null ||
                 !string.Equals(oldServer.ServerName, smartServer.ServerName, StringComparison.OrdinalIgnoreCase) ||
                 !string.Equals(oldServer.Ip, smartServer.Ip, StringComparison.OrdinalIgnoreCase))
            {
                Settings.SmartConnectServer = smartServer;
                SaveSettings();
            }
        }
        public void SetSplitTunnellingStatus(bool status)
        {
            Settings.SplitTunnelingStatus = status;
            SaveSettings();
        }

        public void SetAutoLocationMainEnable(bool status)
        {
            Settings.SetAutoLocationMainEnable = status;
            SaveSettings();
        }

        public void SetAutoDisconnectLocationMainEnable(bool status)
        {
            Settings.SetAutoDisconnectLocationMainEnable = status;
            SaveSettings();
        }

        public void SetAutoNetworkMainEnable(bool status)
        {
            Settings.SetAutoNetworkMainEnable = status;
            SaveSettings();
        }

        public void SetSSIDTrustedData(SetTrustedLocation data)
        {
            // A file written before this list existed, or freshly created, deserialises with a
            // null list.
            if (StorageBase.Settings.TrustedLocations == null)
            {
                StorageBase.Settings.TrustedLocations = new List<SetTrustedLocation>();
            }

            // SSIDs match exactly and case-sensitively.
            var existingData = StorageBase.Settings.TrustedLocations.FirstOrDefault(x => x.ssid == data.ssid);

            if (data.isTrusted)
            {
                // An existing entry is kept as it is, not replaced by the new data.
                if (existingData == null)
                {
                    StorageBase.Settings.TrustedLocations.Add(data);
                }
            }
            else
            {
                if (existingData != null)
                {
                    // Only the first match is removed. Duplicates loaded from the file would stay.
                    StorageBase.Settings.TrustedLocations.Remove(existingData);
                }
            }

            // The file is saved even when nothing changed.
            SaveSettings();
        }

        public List<SetTrustedLocation> GetSSIDTrustedData()
        {
            return Settings.TrustedLocations;
        }
        public bool GetAutoDisconnectLocationMainEnable()
        {
            return Settings.SetAutoDisconnectLocationMainEnable;
        }

        public bool GetAutoLocationMainEnable()
        {
            return Settings.SetAutoLocationMainEnable;
        }
        public bool GetAutoNetworkMainEnable()
        {
            return Settings.SetAutoNetworkMainEnable;
        }

        public bool GetSplitTunnellingStatus()
        {
            return Settings.SplitTunnelingStatus;
        }

        public List<TunnelingApp> GetSplitTunnelingApps()
        {
            // The empty list is not stored, so adding to it has no lasting effect.
            return Settings.SplitTunnellingApps ?? new List<TunnelingApp>();
        }

        public void SetSplitTunnelingApps(params TunnelingApp[] apps)
        {
            // Calling with no arguments stores an empty list. Passing a null array throws in
            // ToList.
            Settings.SplitTunnellingApps = apps.ToList();
            SaveSettings();
        }

        public bool HasSeenSplitTunneling()
        {
            return Settings.HasSeenSplitTunneling;
        }

        public void SetSplitTunnelingSeen()
        {
            // This flag can only be set here, never cleared, except by UserStorage.ClearAll.
            Settings.HasSeenSplitTunneling = true;
            SaveSettings();
        }

        public bool GetConnectOnLaunch()
        {
            return Settings.ConnectOnLaunch;
        }

        public bool GetEnableAdBlock()
        {
            return Settings.EnableAdBlock;
        }

        public bool GetIKSStatus()
        {
            return Settings.IsIKSEnabled;
        }

        public bool GetConnectFallbackStatus()
        {
            return Settings.IsConnectFallbackEnabled;
        }

        public bool GetIsMinimizeOnStartupLaunch()
        {
            return Settings.IsMinimizeLaunchEnabled;
        }
        public void SetConnectOnLaunch(bool enable)
        {
            Settings.ConnectOnLaunch = enable;
            SaveSettings();
        }

        public void SetEnableAdBlock(bool enable)
        {
            Settings.EnableAdBlock = enable;
            SaveSettings();
        }

        public void SetIKSStatus(bool enable)
        {
            Settings.IsIKSEnabled = enable;
            SaveSettings();
        }

        public void SetLatencyEnabled(bool enable)
        {
            Settings.IsMSENableorNot = enable;
            SaveSettings();
        }

        public bool GetLatencyEnabled()
        {
            return Settings.IsMSENableorNot;
        }

        public void SetConnectFallbackStatus(bool enable)
        {
            Settings.IsConnectFallbackEnabled = enable;
            SaveSettings();
        }

        public void SetIsMinimizeOnStartupLaunch(bool enable)
        {
            Settings.IsMinimizeLaunchEnabled = enable;
            SaveSettings();
        }

        public bool GetRedialOnDrop()
        {
            return Settings.RedialOnDrop;
        }
        public void SetRedialOnDrop(bool enable)
        {
            Settings.RedialOnDrop = enable;
            SaveSettings();
        }

        public void SetUpgradeData(UpgradeData upgradeData)
        {
            Settings.UpgradeData = upgradeData;
            SaveSettings();
        }

        public UpgradeData GetUpgradeData()
        {
            return Settings.UpgradeData;
        }
	}
}
