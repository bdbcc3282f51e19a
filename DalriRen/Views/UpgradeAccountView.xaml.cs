/*
 * Account-upgrade dialog that can close itself. ShowDialog(true) schedules a close three seconds
 * ahead and then blocks in the base ShowDialog. The close is marshalled to the application
 * dispatcher, and any exception it raises is swallowed.
 */
namespace DalriRen.Views
{
    using Common.Helpers;
    using Common.Interfaces.IViews;
    using ViewModel;
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Interaction logic for UpgradeAccountView.xaml
    /// </summary>
    public partial class UpgradeAccountView : BaseWindow, IUpgradeAccountView
    {
        public UpgradeAccountView()
        {
            this.InitializeComponent();
        }

        public void SetOwner(IView view)
        {
            // For a view that is not a BaseWindow, as yields null and the window is left without
            // an owner.
            Owner = view as BaseWindow;
        }

        public bool? ShowDialog(bool selfClose = false)
        {
            if (selfClose)
            {
                ApplySelfClose();
            }

            return base.ShowDialog();
        }

        public void Close(bool result)
        {
            // WPF allows DialogResult only on a window opened with ShowDialog, and that value
            // becomes what ShowDialog returns.
            DialogResult = result;
            Close();
        }

        private void ApplySelfClose()
        {
            TaskHelper.ExecuteAsync(async () =>
            {
                // The delay starts before the dialog is shown, so the three seconds include the
                // time taken to open it.
                await Task.Delay(3000);

                try
                {
                    // Close has to run on the UI thread, so it is invoked through the application
                    // dispatcher.
                    System.Windows.Application.Current.Dispatcher.Invoke(() => this.Close());
                }
                catch
                {

                }
            });
        }

        void IDialogView.Hide()
        {
            Hide();
        }
    }
}
