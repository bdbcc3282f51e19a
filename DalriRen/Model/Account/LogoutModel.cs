/*
 * Holds a logout result as an integer error code and a message.
 */
namespace DalriRen.Model.Account
{
    class LogoutModel
    {
        public int Error { get; set; }
        public string Message { get; set; }
    }
}
