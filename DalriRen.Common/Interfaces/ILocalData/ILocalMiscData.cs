using DalriRen.Common.Models;
using System.Collections.Generic;

namespace DalriRen.Common.Interfaces.ILocalData
{
    public interface ILocalMiscData
    {
        List<string> GetAvailableProtocols();
        List<string> GetEnabledProtocols();
        Product GetProductData();
        WireguardData GetWireguardData();
        string GetSelectedProtocol();
        string GetSelectedSmartConnectOption();
        string GetSelectedTheme();
        string GetSelectedLanguage();
        void SetAvailableProtocols(List<string> protocols);
        void SetEnabledProtocols(List<string> protocols);
        void SetProductData(Product product);
        void SetWireguardData(WireguardData wireguardData);
        void SetSelectedProtocol(string protocol);
        void SetSmartConnectOption(string SmartOption);
        void SetSelectedTheme(string Theme);
        void SetSelectedLanguage(string Language);
        List<Server> GetFavorites();
        void SetFavorites(List<Server> favorites);
        Server GetLastConnectedServer();
        Server GetSmartConnectServer();
        void SetLastConnectedServer(Server serverToConnect);
        void SetSmartConnectServer(Server smartServer);
        void SetSplitTunnellingStatus(bool status);
        void SetAutoLocationMainEnable(bool status);
        void SetAutoDisconnectLocationMainEnable(bool status);
        void SetAutoNetworkMainEnable(bool status);
        void SetSSIDTrustedData(SetTrustedLocation data);
        List<SetTrustedLocation> GetSSIDTrustedData();
        bool GetAutoDisconnectLocationMainEnable();
        bool GetAutoLocationMainEnable();
        bool GetAutoNetworkMainEnable();
        bool GetSplitTunnellingStatus();
        List<TunnelingApp> GetSplitTunnelingApps();
        void SetSplitTunnelingApps(params TunnelingApp[] apps);
        bool HasSeenSplitTunneling();
        void SetSplitTunnelingSeen();
        bool GetConnectOnLaunch();
        bool GetEnableAdBlock();
        bool GetIKSStatus();
        bool GetConnectFallbackStatus();
        bool GetIsMinimizeOnStartupLaunch();
        void SetConnectOnLaunch(bool enable);
        void SetEnableAdBlock(bool enable);
        void SetIKSStatus(bool enable);
        void SetLatencyEnabled(bool enable);
        bool GetLatencyEnabled();
        void SetConnectFallbackStatus(bool enable);
        void SetIsMinimizeOnStartupLaunch(bool enable);
        bool GetRedialOnDrop();
        void SetRedialOnDrop(bool enable);
        void SetUpgradeData(UpgradeData upgradeData);
        UpgradeData GetUpgradeData();
    }
}
