namespace TORTEZA.Writer
{
    /// <summary>
    /// A file written under another name than the one asked for.
    /// </summary>
    public class ExportFileInfo
    {
        public string OriginalFileName { get; set; }

        public string ChangedFileName { get; set; }
    }
}
