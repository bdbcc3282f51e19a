/*
 * URL entry dialog that reports its outcome through Res: "ADD" when confirmed with a non-empty
 * box, "CANCEL" otherwise. Enter and Escape in the box raise the same Click events as the add and
 * close buttons.
 */
using DalriRenLibrary;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
namespace DalriRen.Screens.Pages
{
    /// <summary>
    /// Interaction logic for StAddEditURL.xaml
    /// </summary>
    public partial class stAddEditURL : Window
    {
        /// <summary>
        /// Starts as "CANCEL", so closing the window any other way reports a cancel.
        /// </summary>
        public string Res = "CANCEL";

        public stAddEditURL()
        {
            InitializeComponent();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Res = "CANCEL";
            Close();
        }

        private void BtnAddEditURL_Click(object sender, RoutedEventArgs e)
        {
            // An empty box is handled as a cancel by running the close button's handler.
            // Whitespace-only text still counts as a URL.
            if (tbURL.Text == "")
            {
                BtnClose.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                return;
            }

            Res = "ADD";
            Close();
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            tbURL.Focus();
        }

        private void tbURL_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                BtnAddEditURL.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }

            if (e.Key == Key.Escape)
            {
                BtnClose.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
        }

        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            tbURL.Text = "";
        }
    }
}
