/*
 * Servers view code-behind that turns mouse-wheel input into horizontal scrolling and opens or
 * closes the filter popup. Each checked radio button's Tag key goes to the ServersViewModel
 * FilterSearchBox command.
 */
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.IViews;
using DalriRen.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DalriRen.Views
{
    /// <summary>
    /// Interaction logic for ServersView.xaml
    /// </summary>
    public partial class ServersView : BaseUserControl, IServersView
    {
        public ServersView()
        {
            this.InitializeComponent();
        }


        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scv = (ScrollViewer)sender;
            // A negative Delta (wheel down) scrolls one line right, anything else one line left.
            // Marking the event handled stops the default vertical scroll.
            if (e.Delta < 0)
                scv.LineRight();
            else
                scv.LineLeft();
            e.Handled = true;
        }

        private void filterBtn_Click(object sender, RoutedEventArgs e)
        {
            filterPopup.IsOpen = !filterPopup.IsOpen;
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {

            if (sender is RadioButton rb)
            {
                // Only a string Tag triggers filtering, and the command runs only when CanExecute
                // accepts that key.
                if (rb.Tag is string key)
                {
                    if (this.DataContext is ServersViewModel vm)
                    {
                        if (vm.FilterSearchBox.CanExecute(key))
                        {
                            vm.FilterSearchBox.Execute(key);
                        }
                    }
                }
            }
        }

    }
}
