using System;
using System.Collections;
using System.Collections.Generic;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// Fields every item of a mail store has, whatever its kind.
    /// </summary>
    [System.Serializable()]
    public class GenericMessageItem
    {
        #region Variables

        private string m_strSubject;
        private string m_strBody;
        private string m_strHTMLBody;
        private string m_strRTFBody;
        private string m_strCategories;
        private string m_strAbsoluteFilePath;
        private ArrayList m_arrAttachments;
        private int m_intImportance;
        private int m_intSensitivity;
        private int m_intFlagStatus;
        private DateTime m_dtFlagDueBy;
        /// <summary>
        /// Kind of the item
        /// </summary>
        public IPMClassType m_objIPMClassType;

        #endregion

        #region Properties

        /// <summary>
        /// Subject, or the name the item is shown under
        /// </summary>
        public string Subject
        {
            get { return m_strSubject; }
            set { m_strSubject = value; }
        }
        /// <summary>
        /// Plain text body
        /// </summary>
        public string Body
        {
            get { return m_strBody; }
            set { m_strBody = value; }
        }
        /// <summary>
        /// HTML body
        /// </summary>
        public string HTMLBody
        {
            get { return m_strHTMLBody; }
            set { m_strHTMLBody = value; }
        }
        /// <summary>
        /// RTF body
        /// </summary>
        public string RTFBody
        {
            get { return m_strRTFBody; }
            set { m_strRTFBody = value; }
        }
        /// <summary>
        /// Categories separated by ';' or ','
        /// </summary>
        public string Categories
        {
            get { return m_strCategories; }
            set { m_strCategories = value; }
        }
        /// <summary>
        /// Where the item came from, shown when it fails
        /// </summary>
        public string AbsoluteFilePath
        {
            get { return m_strAbsoluteFilePath; }
            set { m_strAbsoluteFilePath = value; }
        }
        /// <summary>
        /// The attachments (Attachment objects)
        /// </summary>
        public ArrayList Attachments
        {
            get { return m_arrAttachments; }
            set { m_arrAttachments = value; }
        }
        /// <summary>
        /// 0 low, 1 normal, 2 high
        /// </summary>
        public int Importance
        {
            get { return m_intImportance; }
            set { m_intImportance = value; }
        }
        /// <summary>
        /// See Enumerations.MailSensitivity
        /// </summary>
        public int Sensitivity
        {
            get { return m_intSensitivity; }
            set { m_intSensitivity = value; }
        }
        /// <summary>
        /// 0 none, 1 complete, 2 flagged
        /// </summary>
        public int FlagStatus
        {
            get { return m_intFlagStatus; }
            set { m_intFlagStatus = value; }
        }
        /// <summary>
        /// Due date of the flag
        /// </summary>
        public DateTime FlagDueBy
        {
            get { return m_dtFlagDueBy; }
            set { m_dtFlagDueBy = value; }
        }

        #endregion
    }
}
