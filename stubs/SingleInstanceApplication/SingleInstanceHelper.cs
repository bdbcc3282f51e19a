// REPLACEMENT: the SingleInstanceApplication package is not served by any registry here. This is a
// small working replacement with the members Program.cs calls: one instance of an application per
// user, kept by a named mutex that this process holds until it exits.
using System;
using System.Diagnostics;
using System.Threading;

namespace SingleInstanceApplication
{
    public static class SingleInstanceHelper
    {
        private static string Name { get; set; }
        private static Mutex Mutex { get; set; }

        public static void Initialize(string appGuid, string uniqueName)
        {
            Name = appGuid + "." + uniqueName + "." + Environment.UserName;
        }

        /// <summary>
        /// True for the first instance of T for this user; count is how many copies of this
        /// program the user is running.
        /// </summary>
        public static bool GetSingleInstance<T>(out int count)
        {
            var current = Process.GetCurrentProcess();
            count = Array.FindAll(Process.GetProcessesByName(current.ProcessName), x => x.SessionId == current.SessionId).Length;
            if (Mutex == null)
            {
                var mutex = new Mutex(true, @"Local\" + Name + "." + typeof(T).FullName, out bool createdNew);
                if (!createdNew)
                {
                    mutex.Dispose();
                    return false;
                }
                Mutex = mutex;
            }
            return true;
        }
    }
}
