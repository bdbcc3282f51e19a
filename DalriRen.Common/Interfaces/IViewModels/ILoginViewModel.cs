namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface ILoginViewModel : IViewModel
    {
        string Password { get; set; }
    }
}
