namespace DalriRen.Common.Models
{
    public class FeedbackResponse
    {
        public bool? status { get; set; }
        public string message { get; set; }
    }
}
