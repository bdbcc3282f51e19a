using System.ComponentModel;

namespace DalriRen.Common.Interfaces.IViews
{
    public interface IMainView : IView
    {
        event CancelEventHandler OnWindowClosing;
        void ShowNotification(IView notificationView, int? timeout = null);
        void CloseNotification();
    }
}
