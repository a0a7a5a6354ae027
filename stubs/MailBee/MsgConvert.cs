// Stand-in for MailBee.NET's MailBee.Outlook.MsgConvert, which is not served here: writes .msg files
// through MsgKit. LicenseKey is only stored; no key is made and none is checked.
using System.IO;
using MailBee.Mime;

namespace MailBee.Outlook
{
    public class MsgConvert
    {
        public static string LicenseKey { get; set; }

        public bool MsgAsUnicode { get; set; }

        public void EmlToMsg(string emlFilePath, string msgFilePath)
        {
            MsgKit.Converter.ConvertEmlToMsg(emlFilePath, msgFilePath);
        }

        public void MailMessageToMsg(MailMessage message, string msgFilePath)
        {
            using (MemoryStream objEml = new MemoryStream())
            {
                message.ToMimeMessage().WriteTo(objEml);
                objEml.Position = 0;
                using (FileStream objMsg = new FileStream(msgFilePath, FileMode.CreateNew))
                    MsgKit.Converter.ConvertEmlToMsg(objEml, objMsg);
            }
        }
    }
}
