/*
 * A small window that shows a message and closes itself after five seconds, or earlier when its
 * close button is pressed. Both paths stop the timer before closing so no further tick fires. On
 * load it moves to the bottom-right corner of the desktop work area.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DalriRen.Screens
{
    /// <summary>
    /// Interaction logic for toast.xaml
    /// </summary>
    public partial class toast : Window
    {
        DispatcherTimer timer;

        public toast(string Message)
        {
            InitializeComponent();

            message.Text = Message;

            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(5);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            timer.Stop();
            this.Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            timer.Stop();
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Rect workArea = System.Windows.SystemParameters.WorkArea;
            // WorkArea leaves out the taskbar; for example, a 1920 by 1040 area and a 300-wide
            // window give Left 1620.
            this.Left = workArea.Right - this.Width;
            this.Top = workArea.Bottom - this.Height;
        }
    }
}
