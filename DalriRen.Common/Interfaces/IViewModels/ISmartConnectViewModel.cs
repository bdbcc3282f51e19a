using DalriRen.Common.Models;

namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface ISmartConnectViewModel : IViewModel
    {
        Server SmartServer { get; set; }
        Server ServerToConnect { get; }
    }
}
