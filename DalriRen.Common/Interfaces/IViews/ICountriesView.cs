namespace DalriRen.Common.Interfaces.IViews
{
    public interface ICountriesView : IServersListView
    {
    }
}
