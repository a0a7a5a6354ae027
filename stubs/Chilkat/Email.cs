// Stand-in for Chilkat's Chilkat.Email, which is not served here: the members that MailExportHelper
// calls, building a message with an HTML body and attachments and saving it as .eml through MimeKit.
using MimeKit;
using System.IO;

namespace Chilkat
{
    public class Email
    {
        private readonly BodyBuilder _builder = new BodyBuilder();

        public void AddHtmlAlternativeBody(string html)
        {
            _builder.HtmlBody = html;
        }

        public string GetHtmlBody()
        {
            return _builder.HtmlBody;
        }

        public void SetHtmlBody(string html)
        {
            _builder.HtmlBody = html;
        }

        public void AddDataAttachment(string fileName, byte[] data)
        {
            _builder.Attachments.Add(fileName, data);
        }

        public void AddFileAttachment(string filePath)
        {
            _builder.Attachments.Add(Path.GetFileName(filePath), File.ReadAllBytes(filePath));
        }

        public void SaveEml(string filePath)
        {
            MimeMessage objMessage = new MimeMessage();
            objMessage.Body = _builder.ToMessageBody();
            objMessage.WriteTo(filePath);
        }
    }
}
