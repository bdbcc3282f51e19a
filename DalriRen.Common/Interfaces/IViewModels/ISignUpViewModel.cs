namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface ISignUpViewModel : IViewModel
    {
        string Password { get; set; }
    }
}
