namespace DalriRen.Common.Interfaces.IViews
{
    public interface ISmartConnectView : IView
    {
    }
}
