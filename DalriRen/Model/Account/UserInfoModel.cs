/*
 * Holds a user's first name, last name and email address.
 */
namespace DalriRen.Model.Account
{
    class UserInfoModel
    {
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Email { get; set; }
    }
}
