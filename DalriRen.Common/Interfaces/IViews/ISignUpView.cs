namespace DalriRen.Common.Interfaces.IViews
{
    public interface ISignUpView : IView
    {
        void ClearPassword();
    }
}
