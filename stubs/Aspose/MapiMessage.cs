// Stand-in for Aspose.Email's Aspose.Email.Mapi.MapiMessage, which needs a paid licence and is not
// used here: saves a loaded message as .msg through MsgKit.
using System.IO;

namespace Aspose.Email.Mapi
{
    public class MapiMessage
    {
        private readonly MailMessage _message;

        private MapiMessage(MailMessage message)
        {
            _message = message;
        }

        public static MapiMessage FromMailMessage(MailMessage message)
        {
            return new MapiMessage(message);
        }

        public void Save(string filePath)
        {
            using (MemoryStream objEml = new MemoryStream())
            {
                _message.Message.WriteTo(objEml);
                objEml.Position = 0;
                using (FileStream objMsg = new FileStream(filePath, FileMode.CreateNew))
                    MsgKit.Converter.ConvertEmlToMsg(objEml, objMsg);
            }
        }
    }
}
