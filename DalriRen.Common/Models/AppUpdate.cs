namespace DalriRen.Common.Models
{
    public class AppUpdate
    {
        public string Version { get; set; }
        public string Url { get; set; }
    }
}
