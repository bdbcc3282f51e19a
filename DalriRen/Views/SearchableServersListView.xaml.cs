/*
 * Code-behind for the searchable servers list; it only loads its XAML and adds no behaviour.
 */
using DalriRen.Common.Interfaces.IViews;

namespace DalriRen.Views
{
    /// <summary>
    /// Interaction logic for SearchableServersListView.xaml
    /// </summary>
    public partial class SearchableServersListView : BaseUserControl, ISearchableServersListView
    {
        public SearchableServersListView()
        {
            this.InitializeComponent();
        }
    }
}
