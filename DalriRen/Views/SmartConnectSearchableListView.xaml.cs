/*
 * Code-behind for the smart-connect searchable list; the constructor only loads its XAML, adding
 * no behaviour.
 */
using DalriRen.Common.Interfaces.IViews;

namespace DalriRen.Views
{
    /// <summary>
    /// Interaction logic for SmartConnectSearchableListView.xaml
    /// </summary>
    public partial class SmartConnectSearchableListView : BaseUserControl, ISmartConnectSearchableServersListView
    {
        public SmartConnectSearchableListView()
        {
            this.InitializeComponent();
        }
    }
}
