/*
 * Names the application's menu screens as string constants, some of which contain spaces or mixed
 * case.
 */
namespace DalriRen.Utils
{
    /// <summary>
    /// A struct with only const members carries no instance state, so its values are read through
    /// the type name.
    /// </summary>
    public struct MenuOptions
    {
        public const string Home = "Home";
        public const string AboutUs = "About Us";
        public const string Account = "Account";
        public const string Locations = "Locations";
        public const string FaQs = "FAQs";
        public const string Share = "Share";
        public const string Upgrade = "Upgrade";
        public const string Settings = "Settings";
        public const string Splash = "Splash";
    }
}
