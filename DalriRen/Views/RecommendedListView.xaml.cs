using DalriRen.Common.Interfaces.IViews;

namespace DalriRen.Views
{
    /// <summary>
    /// Interaction logic for RecommendedListView.xaml
    /// </summary>
    public partial class RecommendedListView : BaseUserControl, IRecommendedListView
    {
        public RecommendedListView()
        {
            this.InitializeComponent();
        }
    }
}
