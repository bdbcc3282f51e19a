namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface IViewModel
    {
        void Reset();
    }
}
