using System;
using System.Collections;
using System.Collections.Generic;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// A file attachment, or an item embedded in another.
    /// </summary>
    [System.Serializable()]
    public class Attachment
    {
        #region Variables

        private string m_strFileName;
        private byte[] m_bytAsArray;
        private string m_strContentID;
        private bool m_blnAttachmentContactPhoto;
        private bool m_blnIsEmbeded;
        private GenericMessageItem m_objEmbeddedMessage;

        #endregion

        #region Properties

        /// <summary>
        /// File name
        /// </summary>
        public string FileName
        {
            get { return m_strFileName; }
            set { m_strFileName = value; }
        }
        /// <summary>
        /// Content of a file attachment
        /// </summary>
        public byte[] AsArray
        {
            get { return m_bytAsArray; }
            set { m_bytAsArray = value; }
        }
        /// <summary>
        /// Content id used by an HTML body
        /// </summary>
        public string ContentID
        {
            get { return m_strContentID; }
            set { m_strContentID = value; }
        }
        /// <summary>
        /// True for the photo of a contact
        /// </summary>
        public bool AttachmentContactPhoto
        {
            get { return m_blnAttachmentContactPhoto; }
            set { m_blnAttachmentContactPhoto = value; }
        }
        /// <summary>
        /// True when the attachment is an item
        /// </summary>
        public bool IsEmbeded
        {
            get { return m_blnIsEmbeded; }
            set { m_blnIsEmbeded = value; }
        }
        /// <summary>
        /// The embedded item
        /// </summary>
        public GenericMessageItem EmbeddedMessage
        {
            get { return m_objEmbeddedMessage; }
            set { m_objEmbeddedMessage = value; }
        }

        #endregion
    }
}
