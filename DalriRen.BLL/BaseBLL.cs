/*
 * Abstract base with no members, shared by the fetcher classes.
 */
namespace DalriRen.BLL
{
    public abstract class BaseBLL
    {
    }
}
