namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface ISplitTunnellingViewModel : IViewModel
    {
    }
}
