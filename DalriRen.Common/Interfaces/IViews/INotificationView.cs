namespace DalriRen.Common.Interfaces.IViews
{
    public interface INotificationView : IView
    {
    }
}
