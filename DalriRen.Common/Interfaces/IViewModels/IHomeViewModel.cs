using DalriRen.Common.Enums;
using DalriRen.Common.Models;

namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface IHomeViewModel : IViewModel
    {
        VpnStateUI VpnStateUI { get; }
        void ConnectVpn(Server server);
        void AddSplitTunnelingApplications(string[] applicationNames);
        void RemoveSplitTunnelingApplications(string[] applicationNames);
    }
}
