namespace MailExport
{
    /// <summary>
    /// Disk-space state shared by the exporters.
    /// </summary>
    internal static class DiskSpaceState
    {
        /// <summary>Set by the space check when the destination has too little room; no file is written while it is set.</summary>
        public static bool IsLowSpace;

        /// <summary>Destination folder of the last calendar item.</summary>
        public static string szCalendarPath;
    }
}
