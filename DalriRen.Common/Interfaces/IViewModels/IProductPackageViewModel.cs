namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface IProductPackageViewModel : IViewModel
    {
    }
}
