namespace DalriRen.Common.Interfaces.IViews
{
    public interface IDialogView : IView
    {
        void SetOwner(IView view);
        bool? ShowDialog(bool selfClose = false);
        void Close(bool result);
        void Hide();
    }
}
