using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.IViews;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DalriRen.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : BaseUserControl, ISettingsView
    {
        public SettingsView()
        {
            InitializeComponent();
            DelayedLoad();
        }

        /// <summary>
        /// Complement of MainView: with auto-network off, the two-second Wi-Fi reload runs while
        /// this view is shown, from its construction on.
        /// </summary>
        private async void DelayedLoad()
        {
            if (!IoC.Get<Common.Interfaces.ILocalData.ILocalMiscData>().GetAutoNetworkMainEnable())
            {
                var timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(2)
                };
                timer.Tick += (s, e) =>
                {
                    IoC.Get<Common.Interfaces.IViewModels.ISettingsViewModel>().LoadWifiNetworks();
                };
                timer.Start();
                Unloaded += (s, e) => timer.Stop();
                Loaded += (s, e) => timer.Start();
            }
        }
    }
}
