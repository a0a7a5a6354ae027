// Stand-in for MailBee.NET's attachment list of MailBee.Mime.MailMessage, which is not served here:
// counts, indexes and removes like any list, and adds from a file path or from bytes.
using System.Collections.ObjectModel;
using System.IO;

namespace MailBee.Mime
{
    public class AttachmentCollection : Collection<Attachment>
    {
        public void Add(string filePath)
        {
            Add(File.ReadAllBytes(filePath), Path.GetFileName(filePath), null);
        }

        public void Add(byte[] data, string filename, string contentId)
        {
            Add(new Attachment(data, filename, contentId));
        }
    }
}
