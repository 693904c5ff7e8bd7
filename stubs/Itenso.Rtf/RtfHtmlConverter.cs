// Stand-in for Itenso.Rtf.Converter.Html (RtfHtmlConverter, RtfHtmlConvertSettings, RtfHtmlConvertScope)
// of the Itenso RTF library (not available here); hands on to RtfPipe.
using System;

namespace Itenso.Rtf.Converter.Html
{
    /// <summary>
    /// What the HTML holds: Content is the converted body only, All wraps it in an html document.
    /// </summary>
    public enum RtfHtmlConvertScope
    {
        None = 0,
        Content = 1,
        All = 2
    }

    /// <summary>
    /// Settings of the HTML conversion.
    /// </summary>
    public class RtfHtmlConvertSettings
    {
        private RtfHtmlConvertScope m_enmConvertScope = RtfHtmlConvertScope.All;

        public RtfHtmlConvertScope ConvertScope
        {
            get { return m_enmConvertScope; }
            set { m_enmConvertScope = value; }
        }
    }

    /// <summary>
    /// Converts an RTF document to HTML with RtfPipe.
    /// </summary>
    public class RtfHtmlConverter
    {
        private readonly IRtfDocument m_objDocument;
        private readonly RtfHtmlConvertSettings m_objSettings;

        public RtfHtmlConverter(IRtfDocument rtfDocument, RtfHtmlConvertSettings settings)
        {
            if (rtfDocument == null)
                throw new ArgumentNullException("rtfDocument");
            m_objDocument = rtfDocument;
            m_objSettings = settings ?? new RtfHtmlConvertSettings();
        }

        /// <summary>
        /// The HTML of the document; errors of RtfPipe are thrown to the caller.
        /// </summary>
        public string Convert()
        {
            RtfDocument objDocument = m_objDocument as RtfDocument;
            if (objDocument == null)
                throw new ArgumentException("The document was not built by RtfInterpreterTool.BuildDoc");

            string strHtml = RtfPipe.Rtf.ToHtml(objDocument.Rtf);
            if (m_objSettings.ConvertScope == RtfHtmlConvertScope.All)
                strHtml = "<html><head><meta charset=\"utf-8\"></head><body>" + strHtml + "</body></html>";
            return strHtml;
        }
    }
}
