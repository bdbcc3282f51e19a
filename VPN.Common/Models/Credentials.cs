namespace VPN.Common.Models
{
    public class Credentials
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
