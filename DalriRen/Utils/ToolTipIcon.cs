/*
 * Names tooltip icon kinds from None at 0 to Error at 3, for the helper's tooltip method.
 */
namespace DalriRen.Utils
{
    public enum ToolTipIcon
    {
        None,
        Info,
        Warning,
        Error
    }
}
