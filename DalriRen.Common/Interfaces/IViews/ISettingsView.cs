namespace DalriRen.Common.Interfaces.IViews
{
    public interface ISettingsView : IView
    {
    }
}
