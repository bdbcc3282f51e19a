/*
 * Describes one subscription package with its price, billing cycle and highlight flag, plus error
 * and message fields. Error is nullable, so an absent value stays null rather than zero.
 */
namespace DalriRen.Model.Account
{
    public class PackagesModel
    {
        public string PackageId { get; set; }
        public string Title { get; set; }
        public string ShortName { get; set; }
        public string Price { get; set; }
        public string Description { get; set; }
        public string BillingCycle { get; set; }
        public string Identifier { get; set; }
        public int? Error { get; set; }
        public string Message { get; set; }
        public string IsHighlight { get; set; }
    }
}
