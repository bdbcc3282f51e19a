namespace DalriRen.Common.Interfaces.IViews
{
    public interface IServersListView : IView
    {
    }
}
