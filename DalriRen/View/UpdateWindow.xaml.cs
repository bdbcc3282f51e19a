/*
 * Once the window's grid has loaded, a new installer is downloaded into a DalriRen folder under
 * the temp path while progress is shown. The installed copy is then removed, the downloaded file
 * is run silently, and the main window opens. The file name comes from the configured download
 * URL, the base address is fixed in DownloadUpdate, and the static FileName and DownloadPath set
 * there are what InstallCommand later runs.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using DalriRen.Properties;
using Exceptionless;

namespace DalriRen.View
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for UpdateWindow.xaml
    /// </summary>
    public partial class UpdateWindow
    {
        public static string FileName { get; set; }

        public static string DownloadUrl { get; set; } = Settings.Default.downloadurl;

        public static string DownloadPath { get; set; } = Path.GetTempPath() + @"\DalriRen";

        public string Url { get; set; }

        public UpdateWindow()
        {
            InitializeComponent();
        }

        public void DownloadUpdate()
        {
            if (!Directory.Exists(DownloadPath))
            {
                Directory.CreateDirectory(DownloadPath);
            }

            Url = "https://downloads.example/storage/downloads/windows/";

            // Only the last segment of the configured URL is kept; if that setting is null,
            // FileName is null and no download starts, though the status still says it is
            // downloading.
            FileName = Path.GetFileName(DownloadUrl);

            var wb = new WebClient();
            var uri = Url + FileName;

            LblStatus.Text = "Downloading Update...";

            // Handlers are attached before the download starts; DownloadFileAsync returns at once
            // and the events report back later.
            wb.DownloadProgressChanged += Wb_DownloadProgressChanged;
            wb.DownloadFileCompleted += Wb_DownloadFileCompleted;
            if (FileName != null)
                wb.DownloadFileAsync(new Uri(uri), Path.Combine(DownloadPath, FileName));
        }

        private void Wb_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                PrgUpdating.Value = e.ProgressPercentage;
                // Sizes use whole-number division, so 5,767,168 bytes shows as 5 MB.
                LblProgress.Text = string.Format("{0} Downloaded {1} MB of {2} MB bytes. {3} % complete...",
                    (string)e.UserState,
                    e.BytesReceived / 1024 / 1024,
                    e.TotalBytesToReceive / 1024 / 1024,
                    e.ProgressPercentage);
            }
            catch (Exception ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        private void Wb_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            (sender as WebClient)?.Dispose();
            try
            {
                // A failed or cancelled download installs nothing.
                if (e.Error != null || e.Cancelled)
                {
                    LblStatus.Text = "Update download failed.";
                    return;
                }
                // Only a download that finished without error reaches the install step, which runs
                // before the main window is shown.
                PrgUpdating.Value = 100.00;
                LblStatus.Text = "Successfully Downloaded Update.";
                UpdateBuild();
                Hide();
                var main = new MainWindow();
                main.Show();
            }
            catch (Exception ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        void UpdateBuild()
        {
            LblStatus.Text = "Installing Downloaded File.";
            // The installed product is removed first, and then the downloaded installer runs; each
            // call blocks until its cmd process exits.
            UninstallCommand();
            InstallCommand();
            LblStatus.Text = "Installed Downloaded File.";
        }

        static void UninstallCommand()
        {
            try
            {
                // msiexec /x removes the product given by the braced product code, and /quiet and
                // /norestart suppress its UI and any reboot.
                var process = new Process
                {
                    StartInfo = new ProcessStartInfo("cmd.exe",
                        @"/c msiexec /x {768967E7-7711-48FB-B118-71C476F147E5} /quiet /norestart")
                    {
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        RedirectStandardError = true,
                        RedirectStandardOutput = true
                    }
                };
                process.Start();

                process.WaitForExit();
                var output = process.StandardOutput.ReadToEnd();
                var error = process.StandardError.ReadToEnd();

                process.Close();
            }
            catch (Exception ex)
            {
                // An uninstall that fails to start is only reported, so UpdateBuild still goes on
                // to the install step.
                ex.ToExceptionless().Submit();
            }
        }

        static void InstallCommand()
        {
            try
            {
                // cmd /c strips the first and last quote of the line, so the outer pair keeps the
                // quoted installer path intact; /s and /v"/qn /norestart" are passed to that
                // installer.
                var process = new Process
                {
                    StartInfo = new ProcessStartInfo("cmd.exe", "/c \"\"" + Path.Combine(DownloadPath, FileName) + "\" /s /v\"/qn /norestart\"\"")
                    {
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        RedirectStandardError = true,
                        RedirectStandardOutput = true
                    }
                };
                process.Start();

                process.WaitForExit();
                var output = process.StandardOutput.ReadToEnd();
                var error = process.StandardError.ReadToEnd();

                process.Close();
            }
            catch (Exception ex)
            {
                ex.ToExceptionless().Submit();
            }
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            // The download starts only after the grid has loaded, so the progress controls exist
            // before any event updates them.
            DownloadUpdate();
        }
    }
}
