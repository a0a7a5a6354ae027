// Stand-in for Itenso's RTF converter library, which is not served here: the settings that
// MailExportHelper sets; RtfPipe always converts the whole document.
namespace Itenso.Rtf.Converter.Html
{
    public class RtfHtmlConvertSettings
    {
        public RtfHtmlConvertScope ConvertScope { get; set; }
    }
}
