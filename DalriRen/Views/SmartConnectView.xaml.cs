/*
 * Code-behind for the smart-connect view; it only loads its XAML and adds no behaviour.
 */
using DalriRen.Common.Interfaces.IViews;

namespace DalriRen.Views
{
    /// <summary>
    /// Interaction logic for SmartConnectView.xaml
    /// </summary>
    public partial class SmartConnectView : BaseUserControl, ISmartConnectView
    {
        public SmartConnectView()
        {
            this.InitializeComponent();
        }
    }
}
