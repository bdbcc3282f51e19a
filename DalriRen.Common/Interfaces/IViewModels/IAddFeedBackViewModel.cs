namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface IAddFeedBackViewModel : IViewModel
    {
    }
}
