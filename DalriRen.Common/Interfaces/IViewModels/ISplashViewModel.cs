using System.Threading.Tasks;

namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface ISplashViewModel : IViewModel
    {
        Task Initialize();
    }
}
