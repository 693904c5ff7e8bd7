// Stand-in for the Itenso RTF library (Itenso.Rtf.IRtfDocument; the library is not available here).
// The document only keeps the RTF text; RtfHtmlConverter hands it on to RtfPipe.
namespace Itenso.Rtf
{
    /// <summary>
    /// An RTF document, as built by RtfInterpreterTool.BuildDoc.
    /// </summary>
    public interface IRtfDocument
    {
    }

    internal class RtfDocument : IRtfDocument
    {
        private readonly string m_strRtf;

        internal RtfDocument(string p_strRtf)
        {
            m_strRtf = p_strRtf;
        }

        internal string Rtf
        {
            get { return m_strRtf; }
        }
    }
}
