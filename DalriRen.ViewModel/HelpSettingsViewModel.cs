using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.IViewModels;
using System.Windows.Input;

namespace DalriRen.ViewModel
{
    /// <summary>
    /// The help and privacy links of the settings screen.
    /// </summary>
    public class HelpSettingsViewModel : BaseViewModel, IHelpSettingsViewModel
    {
        public HelpSettingsViewModel() : base(null)
        {
        }

        public ICommand OpenHelp => new RelayCommand(() => ProcessHelper.Launch("https://vpn-provider.example/help"));

        public ICommand OpenPrivacy => new RelayCommand(() => ProcessHelper.Launch("https://vpn-provider.example/privacy-policy"));
    }
}
