/*
 * Holds process-wide static settings: fixed name constants, mutable flags shared across the app,
 * and paths derived from the executable's base directory.
 */
using System;

namespace DalriRen.Utils
{
    internal struct GlobalVariables
    {
        public static readonly string RootPath = AppDomain.CurrentDomain.BaseDirectory;
        public const string AppName = "DalriRen";
        public const string EntryName = "DalriRen";
        public static bool IsVpnOn;

        /// <summary>
        /// Computed once when the type initializes; for example, a base of C:\App\ yields
        /// C:\App\Resources\temp.tmp.
        /// </summary>
        public static readonly string Temp_path =
            AppDomain.CurrentDomain.BaseDirectory + @"Resources\" + "temp.tmp";

        public static string SelectedPanel { get; internal set; }
    }
}
