namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface IMainViewModel : IViewModel
    {
        IViewModel CurrentChild { get; set; }
        bool IsLoaderVisible { get; set; }
    }
}
