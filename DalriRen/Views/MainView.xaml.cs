/*
 * Main window that forwards its Closing event through OnWindowClosing and shows custom balloons
 * from the tray icon. If the auto-network setting is on when the window is constructed, it starts
 * a timer that reloads the Wi-Fi networks every two seconds.
 */
namespace DalriRen.Views
{
    using Common.Helpers;
    using Common.Interfaces.IViews;
    using H.NotifyIcon;
    using System;
    using System.ComponentModel;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : BaseWindow, IMainView
    {
        public event CancelEventHandler OnWindowClosing;
        public MainView()
        {
            this.InitializeComponent();
            // Handlers receive the window's own CancelEventArgs, so setting Cancel in one of them
            // keeps the window open.
            Closing += (sender, e) =>
            {
                OnWindowClosing?.Invoke(sender, e);
            };

            // The setting is read once, here, so changing it later neither starts nor stops this
            // timer.
            if (IoC.Get<Common.Interfaces.ILocalData.ILocalMiscData>().GetAutoNetworkMainEnable())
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
            }
        }

        public void ShowNotification(IView notificationView, int? timeout = null)
        {
            if (notificationView != null)
            {
                // Closing the current balloon first means only one notification is shown at a
                // time.
                this.CloseNotification();
                // The as cast yields null for a view that is not a UIElement. A null timeout is
                // passed through unchanged.
                NotifyIcon.ShowCustomBalloon(notificationView as System.Windows.UIElement, System.Windows.Controls.Primitives.PopupAnimation.Slide, timeout);
            }
        }

        public void CloseNotification()
        {
            NotifyIcon.CloseBalloon();
        }
    }
}
