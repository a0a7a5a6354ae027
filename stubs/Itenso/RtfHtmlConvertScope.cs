// Stand-in for Itenso's RTF converter library, which is not served here: the one scope that
// MailExportHelper asks for.
namespace Itenso.Rtf.Converter.Html
{
    public enum RtfHtmlConvertScope
    {
        All
    }
}
