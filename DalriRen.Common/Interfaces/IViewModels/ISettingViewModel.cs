namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface ISettingViewModel : IViewModel
    {
    }
}
