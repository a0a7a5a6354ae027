namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// A mail item.
    /// </summary>
    public class Mail : GenericMessageItem
    {
        /// <summary>The .eml file that holds this mail, when there is one.</summary>
        public string m_strEMLFilePath;
    }
}
