namespace DalriRen.Common.Interfaces.IViews
{
    public interface ILoginView : IView
    {
        void ClearPassword();
    }
}
