/*
 * Holds a product's name, identifier and status, all as strings.
 */
namespace DalriRen.Model.Account
{
    class ProductModel
    {
        public string ProductName { get; set; }
        public string ProductId { get; set; }
        public string Status { get; set; }
    }
}
