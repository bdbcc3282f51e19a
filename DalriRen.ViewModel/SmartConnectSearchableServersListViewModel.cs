using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using DalriRen.Common.Models;
using System.Windows.Input;

namespace DalriRen.ViewModel
{
    /// <summary>
    /// The searchable list from which the user picks the smart-connect server.
    /// </summary>
    public class SmartConnectSearchableServersListViewModel : SearchableServersListViewModel, ISmartConnectSearchableServersListViewModel
    {
        public SmartConnectSearchableServersListViewModel(ISmartConnectSearchableServersListView view) : base(view)
        {
        }

        public ICommand SelectServer
        {
            get
            {
                return new RelayCommand<Server>(server =>
                {
                    IoC.Get<ILocalMiscData>().SetSmartConnectServer(server);
                    IoC.Get<ISmartConnectViewModel>().SmartServer = server;
                    ChangeMainChild<ISmartConnectViewModel>();
                });
            }
        }

        public ICommand Back => new RelayCommand(() => ChangeMainChild<ISmartConnectViewModel>());
    }
}
