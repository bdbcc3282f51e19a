/*
 * Starts the WPF application after reading the command-line arguments: a restart waits for the old
 * process to exit, "-startup" starts it hidden, and a dalriren: link is stored in
 * Constants.UrlArgument. RunApp runs the app only when SingleInstanceHelper.GetSingleInstance
 * returns true and a global mutex can be taken at once.
 */
using DalriRen.Common.Helpers;
using SingleInstanceApplication;
using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;

namespace DalriRen
{
    internal class Program
    {
        /// <summary>
        /// Serves as the identity for both SingleInstanceHelper and the global mutex name.
        /// </summary>
        private const string APP_GUID = "8C9EED5B-604B-4700-866A-6A9606527CC6";
        private const string UNIQUE_APP_NAME = "F7ADS2TDE9SFT7VCP4NAF2A1S4TAE7S8TBVDPEN5FAA3S0T3EFS6T1V4PDN4F8";

        protected Program()
        {
        }

        /// <summary>
        /// WPF requires the main thread to be single-threaded apartment.
        /// </summary>
        [STAThread]
        [HandleProcessCorruptedStateExceptions]
        static void Main(string[] args)
        {
            // On --restart, wait until this is the only DalriRen process, so the closing copy has
            // exited before this one claims the instance.
            if (args != null && args.Length > 0 && args[0] == "--restart")
            {
                // Polls with no delay for as long as more than one DalriRen process is running.
                do
                {
                    Process[] processesByName = Process.GetProcessesByName("DalriRen");
                    if (processesByName != null && processesByName.Length > 1) continue;
                    break;
                } while (true);
            }

            // The startup path never reads a dalriren: link, even if one is present.
            if (args != null && args.Length > 0 && args[0] == "-startup")
            {
                RunApp(true);
            }
            else
            {
                // A link such as dalriren:open reaches the app as open.
                if (args.Length > 0 && args[0].StartsWith("dalriren:"))
                {
                    Constants.UrlArgument = args[0].Replace("dalriren:", "");
                }
                RunApp(false);
            }
        }

        private static void RunApp(bool MainHide)
        {
            try
            {
                SingleInstanceHelper.Initialize(APP_GUID, UNIQUE_APP_NAME);
                if (SingleInstanceHelper.GetSingleInstance<App>(out int Count))
                {
                    using (Mutex mutex = new Mutex(false, @"Global\" + APP_GUID))
                    {
                        // The zero timeout makes a second copy return at once without running
                        // anything while the first holds the mutex.
                        if (!mutex.WaitOne(0, false)) return;
                        try
                        {
                            App application = new App(MainHide);
                            application.InitializeComponent();

                            // Run returns once the main window closes, which disposes the mutex.
                            application.ShutdownMode = ShutdownMode.OnMainWindowClose;
                            application.Run();
                        }
                        catch (Exception ex)
                        {
                            // Errors are logged and not rethrown, so Main returns normally.
                            Logger.Log(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
        }
    }
}
