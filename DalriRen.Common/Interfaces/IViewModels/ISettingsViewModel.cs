namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface ISettingsViewModel : IViewModel
    {
        void LoadWifiNetworks();
    }
}
