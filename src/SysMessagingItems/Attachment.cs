namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// An attachment of a mailbox item: a file (its bytes or its path), or an embedded item.
    /// </summary>
    public class Attachment
    {
        public string FileName { get; set; }

        /// <summary>Extension with its dot, for names that have none.</summary>
        public string Extension { get; set; }

        public string ContentID { get; set; }

        public byte[] AsArray { get; set; }

        /// <summary>Path of the attachment file, used when AsArray is not set.</summary>
        public string Attachment_Path { get; set; }

        public bool IsEmbeded { get; set; }

        /// <summary>The embedded item, such as a Mail.</summary>
        public object EmbeddedMessage { get; set; }
    }
}
