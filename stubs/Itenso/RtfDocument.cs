// Stand-in for Itenso's RTF converter library, which is not served here: holds the RTF text that
// RtfPipe converts.
namespace Itenso.Rtf.Interpreter
{
    public class RtfDocument : IRtfDocument
    {
        public RtfDocument(string rtfText)
        {
            RtfText = rtfText;
        }

        public string RtfText { get; private set; }
    }
}
