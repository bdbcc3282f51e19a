namespace DalriRen.Common.Models
{
    public class Subject
    {
        public int Id { get; set; }
        public string Title { get; set; }
    }
}
