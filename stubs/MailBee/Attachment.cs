// Stand-in for MailBee.NET's MailBee.Mime.Attachment, which is not served here: a named block of
// bytes, as MailMessage reads it from a message or is given it.
namespace MailBee.Mime
{
    public class Attachment
    {
        private readonly byte[] _data;

        internal Attachment(byte[] data, string filename, string contentId)
        {
            _data = data;
            Filename = filename;
            ContentId = contentId;
        }

        public string Filename { get; private set; }

        internal string ContentId { get; private set; }

        public byte[] GetData()
        {
            return _data;
        }
    }
}
