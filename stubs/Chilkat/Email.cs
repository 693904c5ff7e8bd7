// Stand-in for the Chilkat.Email class (the Chilkat MIME library is not available here); hands on to MimeKit.
// Only the members EwsEngine calls: LoadEml, GetMime and Subject.
using System;
using System.IO;
using System.Text;
using MimeKit;

namespace Chilkat
{
    /// <summary>
    /// An email loaded from an EML file.
    /// </summary>
    public class Email
    {
        private MimeMessage m_objMessage;

        /// <summary>
        /// Loads the EML file; false when it cannot be read or parsed.
        /// </summary>
        public bool LoadEml(string path)
        {
            try
            {
                m_objMessage = MimeMessage.Load(path);
                return true;
            }
            catch (Exception)
            {
                m_objMessage = null;
                return false;
            }
        }

        /// <summary>
        /// The MIME text of the email (bytes read as UTF-8); an email with nothing loaded gives the
        /// text of an empty MIME message.
        /// </summary>
        public string GetMime()
        {
            MimeMessage objMessage = m_objMessage ?? new MimeMessage();
            using (MemoryStream objStream = new MemoryStream())
            {
                objMessage.WriteTo(objStream);
                return Encoding.UTF8.GetString(objStream.ToArray());
            }
        }

        /// <summary>
        /// Subject of the loaded email; null when nothing is loaded.
        /// </summary>
        public string Subject
        {
            get { return m_objMessage == null ? null : m_objMessage.Subject; }
            set
            {
                if (m_objMessage == null)
                    m_objMessage = new MimeMessage();
                m_objMessage.Subject = value ?? "";
            }
        }
    }
}
