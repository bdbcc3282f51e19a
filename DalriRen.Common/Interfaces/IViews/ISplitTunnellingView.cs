namespace DalriRen.Common.Interfaces.IViews
{
    public interface ISplitTunnellingView : IView
    {
        void SetOwner(IView view);
        void Close();
        void DragMove();
        bool? ShowDialog();
    }
}
