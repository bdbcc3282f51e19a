/*
 * Lists usage purposes numbered from 1, so Streaming is 1 and Anything is 5.
 */
namespace DalriRen.Utils
{
    public enum Purpose
    {
        Streaming = 1,
        Torrenting,
        Stealth,
        Surfing,
        Anything,
    }
}
