/*
 * Holds a password reset result as an error code and a message.
 */
namespace DalriRen.Model.Account
{
    class ResetPassword
    {
        public int Error { get; set; }
        public string Message { get; set; }
    }
}
