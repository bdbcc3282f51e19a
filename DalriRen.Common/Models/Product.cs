namespace DalriRen.Common.Models
{
    public class Product
    {
        public string ProductName { get; set; }
        public bool IsPro { get; set; }
    }
}
