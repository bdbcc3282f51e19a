using DalriRen.Common.Enums;
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using DalriRen.ViewModel.SignalR;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace DalriRen.ViewModel
{
    /// <summary>
    /// The general settings: protocol, language and the connection switches that
    /// HomeViewModel reads when it dials.
    /// </summary>
    public class SettingViewModel : BaseViewModel, ISettingViewModel
    {
        private ILocalMiscData LocalMiscData { get; set; }

        public SettingViewModel(ISettingView view, ILocalMiscData localMiscData) : base(view)
        {
            LocalMiscData = localMiscData;
        }

        #region Choices

        public IEnumerable<string> Protocols { get; } = Enum.GetNames(typeof(ProtocolUI));

        /// <summary>
        /// The server lists show the servers of the chosen protocol.
        /// </summary>
        public string SelectedProtocol
        {
            get { return GetSelectedProtocolOnUI(); }
            set
            {
                LocalMiscData.SetSelectedProtocol(value);
                IoC.Get<ICountriesViewModel>().RefreshList("Alphabetically");
                IoC.Get<ISearchableServersListViewModel>().RefreshList(null);
                IoC.Get<IRecommendedListViewModel>().Initialize();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each value is "name.code"; the API receives the code as ContentLanguage.
        /// </summary>
        public IEnumerable<string> Languages { get; } = new[] { "English.en", "Deutsch.de", "Español.es", "Français.fr" };

        public string SelectedLanguage
        {
            get { return LocalMiscData.GetSelectedLanguage() ?? "English.en"; }
            set { LocalMiscData.SetSelectedLanguage(value); OnPropertyChanged(); }
        }

        #endregion

        #region Switches

        public bool ConnectOnLaunch
        {
            get { return LocalMiscData.GetConnectOnLaunch(); }
            set { LocalMiscData.SetConnectOnLaunch(value); OnPropertyChanged(); }
        }

        public bool EnableAdBlock
        {
            get { return LocalMiscData.GetEnableAdBlock(); }
            set { LocalMiscData.SetEnableAdBlock(value); OnPropertyChanged(); }
        }

        /// <summary>
        /// Turning the kill switch off also lifts a block it holds now.
        /// </summary>
        public bool IsIKSEnabled
        {
            get { return LocalMiscData.GetIKSStatus(); }
            set
            {
                LocalMiscData.SetIKSStatus(value);
                if (!value)
                    IoC.Get<SignalRClient>().DisableIKS();
                OnPropertyChanged();
            }
        }

        public bool RedialOnDrop
        {
            get { return LocalMiscData.GetRedialOnDrop(); }
            set { LocalMiscData.SetRedialOnDrop(value); OnPropertyChanged(); }
        }

        public bool MinimizeOnStartupLaunch
        {
            get { return LocalMiscData.GetIsMinimizeOnStartupLaunch(); }
            set { LocalMiscData.SetIsMinimizeOnStartupLaunch(value); OnPropertyChanged(); }
        }

        #endregion

        public bool IsSplitTunnelingNew => !LocalMiscData.HasSeenSplitTunneling();

        public ICommand OpenSplitTunnelling
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var view = (IoC.Get<ISplitTunnellingViewModel>() as BaseViewModel)?.View as ISplitTunnellingView;
                    view.SetOwner((IoC.Get<IMainViewModel>() as BaseViewModel)?.View);
                    LocalMiscData.SetSplitTunnelingSeen();
                    OnPropertyChanged(nameof(IsSplitTunnelingNew));
                    view.ShowDialog();
                });
            }
        }

        public ICommand Back => new RelayCommand(() => ChangeMainChild<ISettingsViewModel>());
    }
}
