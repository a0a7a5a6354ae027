namespace MailExport
{
    /// <summary>
    /// One property of the calendar field list.
    /// </summary>
    internal class CalendarItemInfo
    {
        public string PropertyName { get; set; }

        public string DisplayName { get; set; }

        /// <summary>Whether the property is shown in the exported table.</summary>
        public bool IsSelected { get; set; }
    }
}
