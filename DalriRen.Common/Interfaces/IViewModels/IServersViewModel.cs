namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface IServersViewModel : IViewModel
    {
    }
}
