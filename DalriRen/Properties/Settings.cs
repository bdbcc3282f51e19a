using System.Configuration;

namespace DalriRen.Properties
{
    /// <summary>
    /// The app's per-user settings.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Whether the feedback hint on the home screen has been shown.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool HasPopoverShown
        {
            get { return (bool)this["HasPopoverShown"]; }
            set { this["HasPopoverShown"] = value; }
        }
    }
}
