namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface ISearchableServersListViewModel : IServersListViewModel
    {
    }
}
