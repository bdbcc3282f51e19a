/*
 * Split tunnelling window whose explicit ISplitTunnellingView members forward Close, DragMove and
 * ShowDialog to Window. SetOwner sets Owner only when the view is a BaseWindow, otherwise null.
 */
using DalriRen.Common.Interfaces.IViews;

namespace DalriRen.Views
{
    /// <summary>
    /// Interaction logic for SplitTunnellingView.xaml
    /// </summary>
    public partial class SplitTunnellingView : BaseWindow, ISplitTunnellingView
    {
        public SplitTunnellingView()
        {
            this.InitializeComponent();
        }


        public new void  SetOwner(IView view)
        {
            this.Owner = view as BaseWindow;
        }
      

        void ISplitTunnellingView.Close() 
        { 
            this.Close();   
        }

        void ISplitTunnellingView.DragMove()
        {
            // WPF's DragMove throws unless the left mouse button is pressed, so callers must
            // invoke it from a mouse-down.
            this.DragMove();
        }

        System.Nullable<bool> ISplitTunnellingView.ShowDialog()
        {
            return this.ShowDialog();
        }
    }
}
