namespace DalriRen.Common.Interfaces.IViews
{
    public interface ISplashView : IView
    {
    }
}
