/*
 * Declares the helper contract for the client's system and account work: registry edits, kill
 * switch and adblock toggles, DNS settings, network status properties, account requests, speed
 * tests, JSON conversion and tray tooltips. Implementations supply the behaviour; this interface
 * fixes only the signatures, return types and defaults.
 */
using System.Net;

namespace DalriRen.Utils
{
    interface IHelpherMethods
    {
        void RemoveToRegistry();
        void AddToRegistry();   
        void DisableKillSwitch();
        void EditRegistry();
        IPAddress ResolveAddress(string hostNameOrAddress);
        /// <summary>
        /// Reports output through the out parameter and returns a success flag; the wait limit
        /// defaults to 30000 milliseconds, which is 30 seconds.
        /// </summary>
        bool Execute(string filename, string arguments, out string result, int maxMilliseconds = 30000);
        /// <summary>
        /// ToolTipIcon resolves to the enum in this namespace, since no UI namespace is imported
        /// here.
        /// </summary>
        void BackgroundToolTip(bool showbaloon, string message, ToolTipIcon icon);
        void GetCurrentLocation();
        string BytesToMegabyte(double bytes);
        string PostFavorite(string id, string lstservers);
        void PostRegister(string name, string email, string ip);
        void PostReset(string email);
        void PostFavourite(string id);
        void Logout();
        string Login(string token);
        void TestUploadSpeed();
        void TestDownloadSpeed();
        void Login(string email, string password);
        void ConvertJsonToList(string json);
        void DnsAsDHCP();
        int? CheckStatus(string v);
        void AppendStatus(string value);
        void ConvertJsonToXml(string json, string xmlFile, string element);

        string GetActiveIP { get; }        // current ip
        bool IsConnect { get; }
        bool IsInternetAvailable { get; }
        IPAddress GetDefaultGatewayIP { get; }
        IPAddress GetInterfaceIP { get; }
        void ActiveKillSwitch(bool istrue);
        bool ProductIsActive();
        void EnableKillSwitch();
        void EnableAdblock();
        void DisableAdblock();
        void TrashTempFile();
    }
}
