using DalriRen.Common.Interfaces.IViews;

namespace DalriRen.Views
{
    /// <summary>
    /// Interaction logic for SplashView.xaml
    /// </summary>
    public partial class SplashView : BaseUserControl, ISplashView
    {
        /// <summary>
        /// Only loads the XAML layout; no code-behind logic lives here.
        /// </summary>
        public SplashView()
        {
            this.InitializeComponent();
        }

    }
}
