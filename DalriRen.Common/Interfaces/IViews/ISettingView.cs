namespace DalriRen.Common.Interfaces.IViews
{
    public interface ISettingView : IView
    {
    }
}
