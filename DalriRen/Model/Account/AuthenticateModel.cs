/*
 * Holds an authentication response: a token, product id, error code, message, remaining days and
 * package status.
 */
namespace DalriRen.Model.Account
{
    public class AuthenticateModel
    {
        public string Token { get; set; }
        public string ProductId { get; set; }
        public int Error { get; set; }
        public string Message { get; set; }
        public string RemainingDays { get; set; }
        public PackageStatusModel ActivePackage { get; set; }
    }
    /// <summary>
    /// Active starts at 1, so Suspend is 2 and Terminate is 3.
    /// </summary>
    public enum PackageStatusModel
    {
        Active = 1,
        Suspend,
        Terminate
    }
}
