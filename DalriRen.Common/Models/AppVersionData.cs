namespace DalriRen.Common.Models
{
    public class AppVersionData
    {
        public string FileName { get; set; }
    }
}
