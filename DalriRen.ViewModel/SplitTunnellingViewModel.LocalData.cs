using System.Collections.ObjectModel;
using DalriRen.Common.Models;

namespace DalriRen.ViewModel
{
    public partial class SplitTunnellingViewModel
    {
        /// <summary>
        /// Loads the stored status and applications.
        /// </summary>
        private void ApplySettingsFromLocalData()
        {
            isSplitTunnelingEnabled = LocalData.GetSplitTunnellingStatus();
            AddedApps = new ObservableCollection<TunnelingApp>(LocalData.GetSplitTunnelingApps());
        }
    }
}
