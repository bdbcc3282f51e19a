/*
 * A splash screen that makes sure only one copy of the application runs when it is built, and
 * hands off to either the update window or the main window when its animation ends. The
 * single-copy test counts running processes that share the entry assembly's file name. An
 * exception in either step is reported to Exceptionless rather than thrown.
 */
using DalriRen.Properties;
using DalriRen.Utils;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Exceptionless;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace DalriRen.View
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow
    {
        ///<summary>
        /// Constructor
        ///</summary>
        public SplashWindow()
        {
            try
            {
                InitializeComponent();

                // The UI culture is set to US English on this thread, whatever the system setting.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-us");

                //get name of current assembly
                var myApp = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);

                //See if another procces is already running by checking number of processes
                //with the name we compiled with
                if (Process.GetProcessesByName(myApp).Length > 1)
                {
                    // A count above one means another copy runs besides this one, and Exit(0) ends
                    // the process at this point.
                    MessageBox.Show("Application is already running.", Properties.Resources.AppName);
                    Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        private void ConnectingAnimation_MediaEnded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The splash is hidden, not closed, before the next window opens.
                Hide();
                if (VersionDependency.CheckIsUpdateAvailable())
                {
                    var update = new UpdateWindow();
                    update.Show();
                }
                else
                {
                    var main = new MainWindow();
                    main.Show();
                }
            }
            catch (Exception ex)
            {
                ex.ToExceptionless().Submit();
            }
        }
    }
}
