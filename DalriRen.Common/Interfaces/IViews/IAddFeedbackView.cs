namespace DalriRen.Common.Interfaces.IViews
{
    public interface IAddFeedbackView : IDialogView
    {
    }
}
