namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface INotificationViewModel : IViewModel
    {
        string Body { get; set; }
        void Show(int? timeout = null);
    }
}
