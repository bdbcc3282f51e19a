namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface IHelpSettingsViewModel : IViewModel
    {
    }
}
