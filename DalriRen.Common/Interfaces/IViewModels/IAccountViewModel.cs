namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface IAccountViewModel : IViewModel
    {
    }
}
