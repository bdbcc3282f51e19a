/*
 * Home screen that shows a feedback popover once, when the view model reports IsFeedbackVisible as
 * true, and lets a click open the feedback window. DataContextChanged moves the PropertyChanged
 * subscription from the old context to the new one, so only the current view model triggers the
 * popover. A flag saved in the application settings stops the popover from opening again, and a
 * timer created on first use closes it after ten seconds.
 */
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.IViews;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.CustomControls;
using DalriRen.ViewModel;
using DalriRen.Views;
using H.NotifyIcon;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DalriRen.Views
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomeView : BaseUserControl, IHomeView
    {
        public HomeView()
        {
            InitializeComponent();
            this.DataContextChanged += HomeView_DataContextChanged;
        }

        /// <summary>
        /// Null until the popover first opens, then reused for each later countdown.
        /// </summary>
        private DispatcherTimer closeTimer;

        private void CloseTimer_Tick(object sender, EventArgs e)
        {
            feedbackPopover.IsOpen = false;
            closeTimer.Stop();
        }

        private void HomeView_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing from the old context keeps a replaced view model from still opening
            // the popover.
            if (e.OldValue is INotifyPropertyChanged oldContext)
            {
                oldContext.PropertyChanged -= Vm_PropertyChanged;
            }
            if (e.NewValue is INotifyPropertyChanged newContext)
            {
                newContext.PropertyChanged += Vm_PropertyChanged;
            }
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsFeedbackVisible")
            {
                // The sender is only known as INotifyPropertyChanged, so the value is read by
                // reflection. Any view model with a property of that name works.
                var prop = sender.GetType().GetProperty("IsFeedbackVisible");
                if (prop != null)
                {
                    // This unboxing cast throws if the property is not a bool.
                    bool isVisible = (bool)prop.GetValue(sender);
                    // Invoke blocks the raising thread until the check runs on the UI thread, so
                    // PropertyChanged may be raised from a background thread.
                    Dispatcher.Invoke(() =>
                    {
                        if (isVisible) ShowPopoverAuto();
                    });
                }
            }
        }

        private void ShowPopoverAuto()
        {
            if (Properties.Settings.Default.HasPopoverShown)
            {
                return;
            }
            // Loaded priority lets pending layout and loading work on the dispatcher finish before
            // the popover opens.
            Dispatcher.InvokeAsync(() =>
            {
                feedbackPopover.HorizontalOffset = 123;
                feedbackPopover.VerticalOffset = 25;
                feedbackPopover.IsOpen = true;
                Properties.Settings.Default.HasPopoverShown = true;
                // Saving at once persists the flag, so later calls return early at the check
                // above.
                Properties.Settings.Default.Save();

                if (closeTimer == null)
                {
                    closeTimer = new DispatcherTimer();
                    closeTimer.Interval = TimeSpan.FromSeconds(10);
                    closeTimer.Tick += (s, e) =>
                    {
                        feedbackPopover.IsOpen = false;
                        closeTimer.Stop();
                    };
                }

                // Stop before Start restarts a running countdown from a full ten seconds.
                closeTimer.Stop();
                closeTimer.Start();

            }, DispatcherPriority.Loaded);
        }

        private void ShowPopover_Click(object sender, RoutedEventArgs e)
        {
           ShowFeedbackPopup();
        }

        public bool ShowFeedbackPopup()
        {
            // A new window and view model are built on each call, so repeated clicks open separate
            // windows.
            var view = new AddFeedBack();
            var mainViewModel = IoC.Get<IMainViewModel>();
            var addFeedBackViewModel = new AddFeedBackViewModel(view, mainViewModel);

            // The window shown is the view model's own view (the view model made itself its
            // Context), so what the view model does to its view reaches this window.
            view.Owner = Application.Current.MainWindow;
            view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            view.ShowInTaskbar = false;
            view.Show();
            // Show does not wait for the window to close, and the result is true on every call
            // that gets this far.
            return true;
        }
    }
}
