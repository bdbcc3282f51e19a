using DalriRen.Common.Enums;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.ServiceProcess;

namespace DalriRen.Common.Helpers
{
    public static class ProcessHelper
    {
        /// <summary>
        /// Opens a link in the default browser.
        /// </summary>
        public static void Launch(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
        }

        public static string GetOSName()
        {
            try
            {
                var productName = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion")?.GetValue("ProductName")?.ToString();
                if (productName != null)
                    return productName;
            }
            catch { }
            return Environment.OSVersion.VersionString;
        }

        /// <summary>
        /// Sends a custom command to a Windows service; Windows takes codes 128-255 only.
        /// </summary>
        public static void SendCommandToService(string serviceName, ServiceCommand command)
        {
            try
            {
                using (var service = new ServiceController(serviceName))
                {
                    service.ExecuteCommand((int)command);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
        }
    }
}
