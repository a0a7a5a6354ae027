// Stand-in for Itenso's RTF converter library, which is not served here: the document that
// RtfInterpreterTool.BuildDoc gives and RtfHtmlConverter reads.
namespace Itenso.Rtf
{
    public interface IRtfDocument
    {
        string RtfText { get; }
    }
}
