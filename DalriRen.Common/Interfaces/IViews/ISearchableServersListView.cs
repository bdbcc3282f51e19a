namespace DalriRen.Common.Interfaces.IViews
{
    public interface ISearchableServersListView : IServersListView
    {
    }
}
