/*
 * Holds a registration result as an integer error code and a message.
 */
namespace DalriRen.Model.Account
{
    public class RegisterModel
    {
        public int Error { get; set; }
        public string Message { get; set; }
    }
}
