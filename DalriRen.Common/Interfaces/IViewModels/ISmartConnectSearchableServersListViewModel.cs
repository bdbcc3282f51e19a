namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface ISmartConnectSearchableServersListViewModel : IServersListViewModel
    {
    }
}
