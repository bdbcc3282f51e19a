/*
 * Carries the email and password pair used for a login.
 */
namespace DalriRen.Model.Account
{
    class LoginModel
    {
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
