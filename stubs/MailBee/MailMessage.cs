// Stand-in for MailBee.NET's MailBee.Mime.MailMessage, which is not served here: the members that
// MailExportHelper calls, loading, changing and saving a message through MimeKit.
using System.IO;
using MimeKit;

namespace MailBee.Mime
{
    public class MailMessage
    {
        private MimeMessage _message = new MimeMessage();
        private string _textBody;

        public MailMessage()
        {
            Attachments = new AttachmentCollection();
        }

        public AttachmentCollection Attachments { get; private set; }

        public string BodyHtmlText { get; set; }

        public void LoadMessage(string filePath)
        {
            _message = MimeMessage.Load(filePath);
            BodyHtmlText = _message.HtmlBody;
            _textBody = _message.TextBody;
            Attachments.Clear();
            foreach (MimeEntity objEntity in _message.Attachments)
            {
                MemoryStream objData = new MemoryStream();
                if (objEntity is MessagePart)
                    ((MessagePart)objEntity).Message.WriteTo(objData);
                else
                    ((MimePart)objEntity).Content.DecodeTo(objData);
                string strName = objEntity.ContentDisposition?.FileName ?? objEntity.ContentType.Name;
                Attachments.Add(objData.ToArray(), strName, objEntity.ContentId);
            }
        }

        public void SaveMessage(string filePath)
        {
            ToMimeMessage().WriteTo(filePath);
        }

        /// <summary>The loaded headers with the current body and attachments.</summary>
        internal MimeMessage ToMimeMessage()
        {
            BodyBuilder objBuilder = new BodyBuilder();
            objBuilder.HtmlBody = BodyHtmlText;
            objBuilder.TextBody = _textBody;
            foreach (Attachment objAttachment in Attachments)
            {
                MimeEntity objEntity = objBuilder.Attachments.Add(objAttachment.Filename, objAttachment.GetData());
                objEntity.ContentId = objAttachment.ContentId;
            }
            _message.Body = objBuilder.ToMessageBody();
            return _message;
        }
    }
}
