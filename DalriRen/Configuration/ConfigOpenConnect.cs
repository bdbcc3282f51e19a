/*
 * Drives a command-line VPN client kept in the application's Resources folder by running it as
 * hidden child processes. Credentials are written as a connect script into Data.dat, a batch file
 * in the same folder starts the connection, and later commands such as disconnect and stats are
 * sent to the client executable, with their output read back as text. Every path is built from
 * VpnClientInstallationPath, so changing that field moves all calls at once. VpnProcess holds the
 * last batch process that Connect started.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Windows;
using Exceptionless;

namespace DalriRen.Configuration
{
    /// <inheritdoc />
    internal class ConfigOpenConnect
    {
        /// <summary>
        /// VPNClientInstallationPath.
        /// </summary>
        public static string VpnClientInstallationPath = AppDomain.CurrentDomain.BaseDirectory + @"Resources\";
        
        /// <summary>
        /// VPNCliExe.
        /// </summary>
        private const string VpnCliExe = "vpncli.exe";
        
        /// <summary>
        /// VPNProcess.
        /// </summary>
        public static Process VpnProcess;
        
        /// <summary>
        /// Connect Method.
        /// </summary>
        /// <returns></returns>
        public static bool Connect()
        {
            // vpn.bat is looked up beside the client executable; if no script is there, nothing is
            // started and false is returned.
            var batPath = Path.Combine(VpnClientInstallationPath, "vpn.bat");
            if (!File.Exists(batPath)) return false;
            // Output and error are redirected but not read here, and no window is created, so the
            // batch file runs unseen.
            using (var ps = Process.Start(new ProcessStartInfo()
                {
                    FileName = batPath,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                }))
            {
                VpnProcess = ps;
                // Process.Start returns null when no new process was started, and that is still
                // reported as success; a process that has already exited by this check counts as a
                // failed start.
                if (VpnProcess == null) return true;
                if (!VpnProcess.HasExited) return true;
                VpnProcess.Dispose();

                return false;
            }
        }

        /// <summary>
        /// Sets The Configuration.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="usr"></param>
        /// <param name="pswd"></param>
        public static void Config(string host, string usr, string pswd)
        {
            try
            {
                // Argument 0 is the newline placed after every entry, so host h, user u and
                // password p give the four lines "connect h", "u", "p" and "y", each ending in a
                // newline.
                var cliScriptText = string.Format(CultureInfo.InvariantCulture, "{1}{0}{2}{0}{3}{0}{4}{0}", Environment.NewLine, $"connect {host}", usr, pswd, 'y');

                var cliDataFile = VpnClientInstallationPath + "Data.dat";
                // The script is written only over an existing Data.dat; if the file is missing,
                // nothing is created and the call has no effect.
                if (File.Exists(cliDataFile))
                {
                    File.WriteAllText(cliDataFile, cliScriptText);
                    // Only the signed-in user may read the stored credentials.
                    var security = new FileSecurity();
                    // Turning protection on with preserve set to false drops every inherited
                    // entry, so the single allow rule added next makes up the whole access list.
                    security.SetAccessRuleProtection(true, false);
                    security.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, AccessControlType.Allow));
                    File.SetAccessControl(cliDataFile, security);
                }
            }
            catch (IOException ex)
            {
                // Only I/O errors are caught and reported; other exceptions, such as an access
                // error from the security call, reach the caller.
                ex.ToExceptionless().Submit();
            }
        }

        /// <summary>
        /// Disconnects The Client.
        /// </summary>
        /// <returns></returns>
        public static bool Disconnect()
        {
            // Success needs the CLI to exit within Execute's default 30 second limit and its
            // output to report the disconnected state; a timeout gives false whatever the text
            // says.
            var disconnected = Execute("disconnect", out var output) && output.Contains("state: Disconnected");
            try
            {
                // Every process named vpnui or vpncli is killed whatever the disconnect command
                // reported.
                var vpnUiList = Process.GetProcessesByName("vpnui");
                foreach (var process in vpnUiList)
                {
                    process.Kill();
                }
                var processes = Process.GetProcessesByName("vpncli");
                foreach (var process in processes)
                {
                    process.Kill();
                }
            }
            catch (NullReferenceException ex)
            {
                // A failure while killing makes the result false even when the disconnect command
                // succeeded.
                disconnected = false;
                ex.ToExceptionless().Submit();
            }
            return disconnected;
        }

        /// <summary>
        /// Used data.
        /// </summary>
        /// <param name="sentBytes"></param>
        /// <param name="receivedBytes"></param>
        public static void Bytes(out double sentBytes, out double receivedBytes)
        {
            // Both counters start at zero, so an empty reply, a missing label or a caught failure
            // leaves them at zero.
            sentBytes = 0;
            receivedBytes = 0;
            try
            {
                var vpnCliPath = Path.Combine(VpnClientInstallationPath, VpnCliExe);
                var startInfo = new ProcessStartInfo
                {
                    Arguments = "stats",
                    UseShellExecute = false,
                    FileName = vpnCliPath,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true
                };
                using (var p = Process.Start(startInfo))
                {
                    if (p != null && p.HasExited)
                    {
                        sentBytes = 0;
                        receivedBytes = 0;
                    }

                    if (p == null) return;

                    // ReadToEnd blocks until the stats command closes its output, so the whole
                    // reply is parsed at once.
                    var responseAgain = p.StandardOutput.ReadToEnd();
                    if (!string.IsNullOrEmpty(responseAgain))
                    {
                        // For a line "Bytes Sent: 4096", the part after the first colon trims to
                        // "4096" and gives 4096.0; Trim also removes the carriage return left by
                        // splitting on \n alone.
                        var values = responseAgain.Split('\n');
                        foreach (var value in values)
                        {
                            if (value.Contains("Bytes Sent:"))
                            {
                                var sent = value.Split(':');
                                sentBytes = Convert.ToDouble(sent[1].Trim(), CultureInfo.InvariantCulture);
                                continue;
                            }

                            if (value.Contains("Bytes Received:"))
                            {
                                var received = value.Split(':');
                                receivedBytes = Convert.ToDouble(received[1].Trim(), CultureInfo.InvariantCulture);
                                continue;
                            }

                            // Parsing stops at the Frames section header, so later lines with the
                            // same labels are not read.
                            if (value.Contains("[ Frames ]")) break;
                        }
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                sentBytes = 0;
                receivedBytes = 0;
                ex.ToExceptionless().Submit();
            }
        }

        /// <summary>
        /// Executes the command to client.
        /// </summary>
        /// <param name="arguments"></param>
        /// <param name="result"></param>
        /// <param name="maxMilliseconds"></param>
        /// <returns></returns>
        public static bool Execute(string arguments, out string result, int maxMilliseconds = 30000)
        {
            // exited stays false when no process starts or an exception is caught, so callers see
            // the same result as for a timeout.
            var exited = false;

            result = null;

            try
            {
                var vpnCliPath = Path.Combine(VpnClientInstallationPath, VpnCliExe);
                var startInfo = new ProcessStartInfo()
                {
                    FileName = vpnCliPath,
                    Arguments = arguments,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                };

                // Output is gathered line by line through the event handler, so the time limit
                // still applies while the client keeps writing.
                var standardOut = new StringBuilder();

                using (var process = Process.Start(startInfo))
                {
                    if (process != null)
                    {
                        process.OutputDataReceived += (s, d) => standardOut.AppendLine(d.Data);
                        process.BeginOutputReadLine();
                        // WaitForExit with a limit returns false after maxMilliseconds, and the
                        // process is not stopped here.
                        exited = process.WaitForExit(maxMilliseconds);
                        // The untimed wait returns once the output handlers have had the last lines.
                        if (exited) process.WaitForExit();
                    }
                }

                // result holds the captured text even after a timeout, is empty when no process
                // started, and stays null only when ArgumentNullException was caught.
                result = standardOut.ToString();
            }
            catch (ArgumentNullException ex)
            {
                ex.ToExceptionless().Submit();
            }

            return exited;
        }
    }
}
