namespace DalriRen.Common.Interfaces.IViews
{
    public interface IRecommendedListView : IView
    {
    }
}
