namespace RalteVik.Models
{
    /// <summary>
    /// Kinds of mail store the program reads.
    /// </summary>
    public enum Readers
    {
        PFC,
        OLM,
        EML,
        MSG,
        DBX,
        NSF
    }

    /// <summary>
    /// Where the items go: a PST file, or an Exchange / Office 365 mailbox over EWS.
    /// </summary>
    public enum Writers
    {
        PST,
        Office365EWSWriter
    }

    public static class Common
    {
        /// <summary>
        /// This build is the demo version; nothing turns it off.
        /// </summary>
        public static bool IsDemoVersion
        {
            get { return true; }
        }
    }
}
