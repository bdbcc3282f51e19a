namespace DalriRen.Common.Models
{
    public class UserInfo
    {
        public string Name { get; set; }
        public string Email { get; set; }
    }
}
