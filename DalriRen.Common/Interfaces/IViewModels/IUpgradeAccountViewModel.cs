namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface IUpgradeAccountViewModel : IViewModel
    {
    }
}
