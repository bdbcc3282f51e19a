using DalriRen.Common.Enums;
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using DalriRen.ViewModel.SignalR;
using System.ComponentModel;

namespace DalriRen.ViewModel
{
    /// <summary>
    /// The main window: it shows one child screen at a time and the loader over it.
    /// </summary>
    public class MainViewModel : BaseViewModel, IMainViewModel
    {
        private IViewModel currentChild;
        private bool isLoaderVisible;

        public MainViewModel(IMainView view) : base(view)
        {
            view.OnWindowClosing += OnWindowClosing;
        }

        public IViewModel CurrentChild
        {
            get { return currentChild; }
            set { currentChild = value; OnPropertyChanged(); }
        }

        public bool IsLoaderVisible
        {
            get { return isLoaderVisible; }
            set { isLoaderVisible = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The tunnel does not outlive the app: closing the window ends a connection or a dial.
        /// </summary>
        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            if (IoC.Get<ILocalUserData>().GetUserInfo() == null)
                return;
            var state = IoC.Get<IHomeViewModel>().VpnStateUI;
            if (state == VpnStateUI.Connected)
                IoC.Get<SignalRClient>().DisconnectVpn();
            else if (state == VpnStateUI.Connecting)
                IoC.Get<SignalRClient>().CancelVpnConnection();
        }
    }
}
