using DalriRen.Common.Interfaces.IViews;

namespace DalriRen.Views
{
    /// <summary>
    /// Interaction logic for SettingView.xaml
    /// </summary>
    public partial class SettingView : BaseUserControl, ISettingView
    {
        /// <summary>
        /// Only loads the XAML layout; no code-behind logic lives here.
        /// </summary>
        public SettingView()
        {
            this.InitializeComponent();
        }
    }
}
