// Stand-in for Itenso's RTF converter library, which is not served here: RtfPipe turns the RTF into
// HTML.
namespace Itenso.Rtf.Converter.Html
{
    public class RtfHtmlConverter
    {
        private readonly IRtfDocument _document;

        public RtfHtmlConverter(IRtfDocument document, RtfHtmlConvertSettings settings)
        {
            _document = document;
        }

        public string Convert()
        {
            return RtfPipe.Rtf.ToHtml(_document.RtfText);
        }
    }
}
