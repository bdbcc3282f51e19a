/*
 * Wraps a notification view with header and body text and hands display and dismissal to the main
 * view. Show passes this view and an optional timeout to IMainView.ShowNotification, and Close
 * calls IMainView.CloseNotification.
 */
using DalriRen.Common.Interfaces;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using System;
using System.Windows.Input;

namespace DalriRen.ViewModel
{
    public class NotificationViewModel : BaseViewModel, INotificationViewModel
    {
        public IMainView Main { set; get; }

        public NotificationViewModel(INotificationView view, IMainView mainView) : base(view)
        {
            Main = mainView;
        }

        public String Header { set; get; }

        public String Body { set; get; }

        public ICommand Close
        {
            get => new RelayCommand(() =>
            {
                Main.CloseNotification();
            });
        }

        public void Show(Int32? timeout = null)
        {
            Main.ShowNotification(View, timeout);
        }
    }
}
