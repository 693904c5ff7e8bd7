/*
 * Checks two MailManipulator behaviours: converting RTF to HTML, which gives null for plain text
 * or null input, and splitting a raw header block into a map from each header name to its list of
 * values.
 */
using System.Collections;
using System.Collections.Generic;
using TORTEZA.MessagingHelper;
using Xunit;

namespace Tests
{
    public class MailManipulatorTests
    {
        [Fact]
        public void RtfConversionGivesNullForWhatIsNotRtf()
        {
            MailManipulator manipulator = new MailManipulator();
            Assert.Null(manipulator.Convert_RTF_to_HTML("just text"));
            Assert.Null(manipulator.Convert_RTF_to_HTML(null));
            Assert.Contains("<strong>bold</strong>", manipulator.Convert_RTF_to_HTML(@"{\rtf1\ansi \b bold\b0\par}"));
        }

        [Fact]
        public void HeaderBlockSplitsIntoNamesAndUnfoldedValues()
        {
            Dictionary<string, ArrayList> headers;
            // The tab-led line continues Received and is joined to it with one space, the repeated
            // X-Tag collects both values in order, and the colonless line adds no key, so only two
            // names remain.
            new MailManipulator().getInternetHeaderProps("Received: from a\r\n\tby b\r\nX-Tag: one\r\nno colon here\r\nX-Tag: two\r\n", out headers, true);
            Assert.Equal(new ArrayList { "from a by b" }, headers["Received"]);
            Assert.Equal(new ArrayList { "one", "two" }, headers["X-Tag"]);
            Assert.Equal(2, headers.Count);
        }
    }
}
