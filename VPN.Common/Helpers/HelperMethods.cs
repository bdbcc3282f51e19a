using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace VPN.Common.Helpers
{
    public static class HelperMethods
    {
        /// <summary>
        /// Processes started here, by file name without extension. A script is named after its
        /// interpreter by the system, so IsProcessRunning and KillProcess look here too.
        /// </summary>
        private static readonly List<Process> StartedProcesses = new List<Process>();

        /// <summary>
        /// Starts a program without a window and without waiting for it. The file name may be
        /// quoted and may be a bare name found on the PATH. Gives null when it cannot start.
        /// </summary>
        public static Process StartProcess(string fileName, string arguments)
        {
            try
            {
                var process = Process.Start(new ProcessStartInfo(fileName.Trim('"'), arguments)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true
                });
                lock (StartedProcesses)
                {
                    StartedProcesses.Add(process);
                }
                return process;
            }
            catch (Exception ex)
            {
                Trace.TraceError("Cannot start {0}: {1}", fileName, ex.Message);
                return null;
            }
        }

        public static bool IsProcessRunning(string name)
        {
            return GetProcesses(name).Any();
        }

        public static void KillProcess(string name)
        {
            foreach (var process in GetProcesses(name))
            {
                try
                {
                    process.Kill();
                }
                catch { }
            }
        }

        private static IEnumerable<Process> GetProcesses(string name)
        {
            List<Process> started;
            lock (StartedProcesses)
            {
                StartedProcesses.RemoveAll(x => x.HasExited);
                started = StartedProcesses.Where(x => string.Equals(Path.GetFileNameWithoutExtension(x.StartInfo.FileName), name, StringComparison.OrdinalIgnoreCase)).ToList();
            }
            return started.Concat(Process.GetProcessesByName(name).Where(x => started.All(s => s.Id != x.Id)));
        }
    }
}
