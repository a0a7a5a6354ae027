using TORTEZA.SysMessagingItems;

namespace TORTEZA.Writer
{
    /// <summary>
    /// What one export call writes, and where.
    /// </summary>
    public class CreateParams
    {
        public GenericMessageItem objGenericMsgItem { get; set; }

        public string DestinationFolderPath { get; set; }

        public string DestinationFileNameWithoutExtension { get; set; }

        /// <summary>Folder for the temporary .eml files and attachments.</summary>
        public string TempStorageFolderPath { get; set; }

        /// <summary>Folder that takes the file, under the issue folder, when the destination path is too long.</summary>
        public string ShortFolderPath { get; set; }

        public string CssStyleSheetFilePath { get; set; }
    }
}
