namespace DalriRen.Common.Interfaces.IViews
{
    public interface IUpgradeAccountView : IDialogView
    {
    }
}
