namespace DalriRen.Common.Interfaces.IViews
{
    public interface ISmartConnectSearchableServersListView : IServersListView
    {
    }
}
