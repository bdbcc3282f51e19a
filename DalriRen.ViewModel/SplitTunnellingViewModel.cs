/*
 * Holds the split-tunnelling switch and the list of executables chosen for it, and keeps both in
 * step with local storage and with a live VPN session. The switch is written to local data on
 * every set, and again with the app list in Save, which runs when the window closes. Adding,
 * deleting or checking an app changes the list at once. Only while the home view model reports
 * Connected does it also push that path to the VPN through the home view model. After each change,
 * RefreshProps raises notifications for the flag, the list and the two derived flags.
 */
using DalriRen.Common;
using DalriRen.Common.Enums;
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.IFileInfo;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using DalriRen.Common.Models;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace DalriRen.ViewModel
{
    public partial class SplitTunnellingViewModel : BaseViewModel, ISplitTunnellingViewModel 
    {
        private bool isSplitTunnelingEnabled;

        private ILocalMiscData LocalData { get; set; }

        public ObservableCollection<TunnelingApp> AddedApps { get; set; } = new ObservableCollection<TunnelingApp>();

        public SplitTunnellingViewModel(ISplitTunnellingView view, ILocalMiscData localData) : base(view)
        {
            LocalData = localData;
            // Runs after LocalData is assigned, so loading the settings can read from it.
            ApplySettingsFromLocalData();
        }

        public ICommand CloseWindow
        {
            get
            {
                return new RelayCommand(() =>
                {
                    Save();
                    (View as ISplitTunnellingView).Close();
                });
            }
        }

        public ICommand MoveWindow
        {
            get
            {
                return new RelayCommand(() => (View as ISplitTunnellingView).DragMove());
            }
        }

        /// <summary>
        /// A null list, as left by Reset, counts as no apps added.
        /// </summary>
        public bool AnyAppsAdded => AddedApps?.Any() == true;

        public bool NoAppsAdded => AnyAppsAdded == false;

        /// <summary>
        /// Read from the home view model on each access, and RefreshProps does not raise it.
        /// </summary>
        public bool IsVpnDisconnected => IoC.Get<IHomeViewModel>().VpnStateUI == VpnStateUI.Disconnected;

        public bool IsSplitTunnelingEnabled
        {
            get
            {
                return isSplitTunnelingEnabled;
            }
            set
            {
                isSplitTunnelingEnabled = value;
                // Persists the value immediately, before the window's Save runs.
                LocalData.SetSplitTunnellingStatus(IsSplitTunnelingEnabled);
                RefreshProps();
            }
        }

        public ICommand AddApp
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Opens the picker at Program Files, filtered to .exe files. A missing dialog
                    // service, or a null result from Launch, leaves fileInfo null and nothing
                    // changes.
                    var fileInfo = IoC.Get<IFileDialog>()?.Launch(
                        "DalriRen",
                        false, "Executable Files|*.exe", Environment.GetFolderPath(
                            Environment.SpecialFolder.ProgramFiles));
                    
                    if (fileInfo != null)
                    {
                        AddAppFromFile(fileInfo);
                        RefreshProps();

                        ProcessAppIfVPNConnected(fileInfo.FilePath);
                    }
                });
            }
        }

        public void AddAppFromFile(IFileInfo fileInfo)
        {
            // Reset sets the list to null, so it is rebuilt here on the next add.
            if (AddedApps == null)
                AddedApps = new ObservableCollection<TunnelingApp>();

            // Duplicates are found by exact, case-sensitive path equality, so C:\A\x.exe and
            // c:\a\x.exe count as different apps.
            var alreadyAdded = AddedApps.FirstOrDefault(x => x.CompleteExePath == fileInfo.FilePath);
            if (alreadyAdded != null)
            {
                ShowAppAlreadyExists(fileInfo.FileDescription);
                return;
            }

            // The application's own executable path is refused as well.
            if (fileInfo.FilePath == Constants.AppPath)
            {
                ShowCantAddApp();
                return;
            }

            // New entries start checked, which matches the path being sent to a connected VPN
            // right after the add.
            AddedApps.Add(new TunnelingApp()
            {
                Name = fileInfo.FileDescription,
                ImageSource = fileInfo.FileIcon,
                CompleteExePath = fileInfo.FilePath,
                IsSelected = true,
            });
        }

        private static void ProcessAppIfVPNConnected(string filePath)
        {
            var homeVm = IoC.Get<IHomeViewModel>();
            if (homeVm.VpnStateUI == VpnStateUI.Connected)
                homeVm.AddSplitTunnelingApplications(new[] { filePath });
        }

        private void Save()
        {
            LocalData.SetSplitTunnellingStatus(IsSplitTunnelingEnabled);
            // A null list is passed on as null, not as an empty array.
            LocalData.SetSplitTunnelingApps(AddedApps?.ToArray());
        }

        private void ShowCantAddApp()
        {
            // Shown with an OK button and an empty-labelled second button.
            ShowDialog("Split Tunneling app cannot be added", "The running and the selected app cannot be same.", new KeyValuePair<string, ICommand>("OK", null), new KeyValuePair<string, ICommand>("", null));
        }

        private void ShowAppAlreadyExists(string appName)
        {
            ShowDialog("Split Tunneling app already added", appName + " already exists in Added apps.", new KeyValuePair<string, ICommand>("OK", null), new KeyValuePair<string, ICommand>("", null));
        }

        public ICommand DeleteApp
        {
            get
            {
                return new RelayCommand<TunnelingApp>((TunnelingApp app) =>
                {
                    // The list removal and the refresh happen whether or not the VPN is connected;
                    // the VPN side is updated only when it is connected.
                    AddedApps.Remove(app);
                    RefreshProps();

                    RemoveIfVpnConnected(app);
                });
            }
        }

        public ICommand AppCheckClicked
        {
            get
            {
                return new RelayCommand<TunnelingApp>((TunnelingApp app) =>
                {
                    // Acts on the IsSelected value the app holds when the command runs: true adds
                    // its path to the live tunnel, and false removes it.
                    if (app.IsSelected)
                        ProcessAppIfVPNConnected(app.CompleteExePath); 
                    else
                        RemoveIfVpnConnected(app);
                });
            }
        }

        private static void RemoveIfVpnConnected(TunnelingApp app)
        {
            var homeVm = IoC.Get<IHomeViewModel>();
            if (homeVm.VpnStateUI == VpnStateUI.Connected)
                homeVm.RemoveSplitTunnelingApplications(new[] { app.CompleteExePath });
        }

        private void RefreshProps()
        {
            OnPropertyChanged(nameof(IsSplitTunnelingEnabled));
            OnPropertyChanged(nameof(AddedApps));
            OnPropertyChanged(nameof(AnyAppsAdded));
            OnPropertyChanged(nameof(NoAppsAdded));
        }

        public override void Reset()
        {
            // Goes through the setter, so false is also written to local data and notifications
            // fire before the list is cleared.
            IsSplitTunnelingEnabled = false;
            AddedApps = null;

            RefreshProps();
        }
    }
}
