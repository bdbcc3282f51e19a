namespace DalriRen.Common.Models
{
    public class NotificationData
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
