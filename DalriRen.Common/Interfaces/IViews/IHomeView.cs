namespace DalriRen.Common.Interfaces.IViews
{
    public interface IHomeView : IView
    {
        bool ShowFeedbackPopup();
    }
}
