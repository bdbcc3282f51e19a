namespace DalriRen.Common.Interfaces.IViews
{
    public interface IServersView : IView
    {
    }
}
