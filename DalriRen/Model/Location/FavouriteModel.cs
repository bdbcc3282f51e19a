/*
 * Holds a favourite-change result as an error code and a message.
 */
namespace DalriRen.Model.Location
{
    internal class FavouriteModel
    {
        public int Error { get; set; }
        public string Message { get; set; }
    }
}
