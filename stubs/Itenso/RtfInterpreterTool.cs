// Stand-in for Itenso's RTF converter library, which is not served here: builds the document that
// RtfHtmlConverter turns into HTML.
using Itenso.Rtf.Interpreter;

namespace Itenso.Rtf.Support
{
    public static class RtfInterpreterTool
    {
        public static IRtfDocument BuildDoc(string rtfText)
        {
            return new RtfDocument(rtfText);
        }
    }
}
