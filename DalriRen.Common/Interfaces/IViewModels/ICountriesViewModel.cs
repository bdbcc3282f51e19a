namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface ICountriesViewModel : IServersListViewModel
    {
    }
}
