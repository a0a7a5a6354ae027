// Stand-in for Aspose.Email's Aspose.Email.MailMessage, which needs a paid licence and is not used
// here: loads an .eml file through MimeKit.
using MimeKit;

namespace Aspose.Email
{
    public class MailMessage
    {
        private MailMessage(MimeMessage message)
        {
            Message = message;
        }

        internal MimeMessage Message { get; private set; }

        public static MailMessage Load(string filePath)
        {
            return new MailMessage(MimeMessage.Load(filePath));
        }
    }
}
