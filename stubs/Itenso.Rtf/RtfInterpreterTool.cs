// Stand-in for Itenso.Rtf.Support.RtfInterpreterTool of the Itenso RTF library (not available here).
// BuildDoc only checks that the text is RTF; the conversion itself is done by RtfPipe.
using System;

namespace Itenso.Rtf.Support
{
    /// <summary>
    /// Builds RTF documents from text.
    /// </summary>
    public static class RtfInterpreterTool
    {
        /// <summary>
        /// Builds a document from RTF text; throws for null, empty or text that is not RTF.
        /// </summary>
        public static IRtfDocument BuildDoc(string rtfText)
        {
            if (string.IsNullOrEmpty(rtfText))
                throw new ArgumentNullException("rtfText");
            string strRtf = rtfText.TrimStart();
            if (!strRtf.StartsWith("{\\rtf", StringComparison.Ordinal))
                throw new FormatException("The text is not RTF: it does not start with {\\rtf");
            return new RtfDocument(strRtf);
        }
    }
}
