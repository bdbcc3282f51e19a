using DalriRen.Common.Interfaces.IViews;

namespace DalriRen.Views
{
    /// <summary>
    /// Interaction logic for NotificationView.xaml: the balloon shown from the tray icon.
    /// </summary>
    public partial class NotificationView : BaseUserControl, INotificationView
    {
        public NotificationView()
        {
            this.InitializeComponent();
        }
    }
}
