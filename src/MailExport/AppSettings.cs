using log4net;

namespace MailExport
{
    /// <summary>
    /// Names, extensions and log messages shared by the exporters.
    /// </summary>
    internal static class AppSettings
    {
        public static readonly ILog Logger = LogManager.GetLogger(typeof(AppSettings));

        /// <summary>The calendar field list, in the XML folder beside the library.</summary>
        public const string strFILENAME_XML_FILEINFO = "CalendarFieldInfo.xml";
        public const string PropertyNameAttribute = "PropertyName";
        public const string DisplayNameAttribute = "DisplayName";
        public const string SelectedAttribute = "Selected";

        public const string MsgExtension = ".msg";
        public const string TempEmlFolderName = "TempEml";
        public const string IssueFolderName = "IssueFiles";

        /// <summary>Last path written into the issue folder.</summary>
        public static string IssueFilePath { get; set; }

        /// <summary>Holds no key.</summary>
        public static readonly string MailBeeLicenseKey = null;

        /// <summary>HTML put at the start and the end of a body.</summary>
        public const string BodyInsertHtml = "";

        public const string NULLVALUEREPLACINGHTML = "The HTML body could not be built.";
        public const string ERRORCREATINGEMLFOLDER = "The temporary EML folder could not be created. ";
        public const string ERRORCREATINGEMLFILE = "The temporary EML file could not be created. ";
        public const string EmptyDestinationMessage = "The destination folder is empty.";
        public const string EmptyFileNameMessage = "The file name is empty.";
        public const string NullMessageItemMessage = "The message item is null.";
        public const string NullGenericItemMessage = "The item is null.";
        public const string EmptyCreatorEmailMessage = "The temporary storage folder is empty.";
        public const string FileNotFoundMessage = "File not found";
    }
}
