/*
 * Code-behind for the servers list view; the constructor only loads its XAML and nothing else is
 * added.
 */
using DalriRen.Common.Interfaces.IViews;
using System.Windows;
using System.Windows.Controls;

namespace DalriRen.Views
{
    /// <summary>
    /// Interaction logic for ServersListView.xaml
    /// </summary>
    public partial class ServersListView : BaseUserControl, IServersListView
    {
        public ServersListView()
        {
            this.InitializeComponent();
        }
    }
}
