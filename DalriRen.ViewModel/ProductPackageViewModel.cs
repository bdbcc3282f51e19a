using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;

namespace DalriRen.ViewModel
{
    /// <summary>
    /// The product packages, as the upgrade screen loads and shows them.
    /// </summary>
    public class ProductPackageViewModel : UpgradeAccountViewModel, IProductPackageViewModel
    {
        public ProductPackageViewModel(IUpgradeAccountView view, IMainViewModel mainViewModel) : base(view, mainViewModel)
        {
        }
    }
}
