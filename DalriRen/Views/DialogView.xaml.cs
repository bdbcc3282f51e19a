using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.IViews;
using System.Threading.Tasks;
using System.Windows;

namespace DalriRen.Views
{
    /// <summary>
    /// Interaction logic for DialogView.xaml: the app's message box.
    /// </summary>
    public partial class DialogView : BaseWindow, IDialogView
    {
        public DialogView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Only a window that has been shown can own another.
        /// </summary>
        public void SetOwner(IView view)
        {
            if (view is Window owner && owner.IsLoaded)
                Owner = owner;
        }

        /// <summary>
        /// With selfClose the dialog closes itself after three seconds.
        /// </summary>
        public bool? ShowDialog(bool selfClose = false)
        {
            if (selfClose)
            {
                TaskHelper.ExecuteAsync(async () =>
                {
                    await Task.Delay(3000);
                    Dispatcher.Invoke(Close);
                });
            }
            return base.ShowDialog();
        }

        public void Close(bool result)
        {
            DialogResult = result;
        }
    }
}
