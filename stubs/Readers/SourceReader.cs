// Stand-in for the readers of mail stores (PST, OLM, NSF, PFC, EML, MSG, DBX ...), which are not rebuilt here.
// One reader serves every kind: it reads an XML file that lists folders and items as the project's own
// classes (XmlSerializer) and raises the reader's events in order, folders first.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using TORTEZA.MessagingHelper;
using TORTEZA.Reader;
using TORTEZA.SysMessagingItems;

namespace Stubs
{
    /// <summary>
    /// The content of a source file.
    /// </summary>
    public class SourceStore
    {
        public List<Folder> Folders = new List<Folder>();
        public List<GenericMessageItem> Items = new List<GenericMessageItem>();

        public static readonly Type[] ItemTypes = new Type[] { typeof(Mail), typeof(AppointmentItem), typeof(ContactItem),
            typeof(TaskItem), typeof(JournalItem), typeof(NoteItem), typeof(DistListItem), typeof(Attachment) };
        public static readonly XmlSerializer Serializer = new XmlSerializer(typeof(SourceStore), ItemTypes);
    }

    public class SourceReader : IReader
    {
        private volatile bool m_blnStop;
        private int m_intItemCount;

        public event FolderFound eGetFolder;
        public event AttachmentFound1 eGetMail;
        public event CalendarFound eventCalendarFound;
        public event ContactFound eventContactFound;
        public event TaskFound eventTaskFound;
        public event NoteFound eventNoteFound;
        public event JournalFound eventJournalFound;
        public event AttachmentFound1 eventDistListFound;

        public int ItemCount
        {
            get { return m_intItemCount; }
        }

        public void ReadFile(string p_strFilePath)
        {
            SourceStore objStore;
            using (FileStream objStream = File.OpenRead(p_strFilePath))
                objStore = (SourceStore)SourceStore.Serializer.Deserialize(objStream);
            m_intItemCount = objStore.Items.Count;
            foreach (Folder objFolder in objStore.Folders)
            {
                if (m_blnStop)
                    return;
                if (eGetFolder != null)
                    eGetFolder(objFolder);
            }
            foreach (GenericMessageItem objItem in objStore.Items)
            {
                if (m_blnStop)
                    return;
                Raise(objItem);
            }
        }

        private void Raise(GenericMessageItem p_objItem)
        {
            if (p_objItem is Mail && eGetMail != null)
                eGetMail(p_objItem);
            else if (p_objItem is AppointmentItem && eventCalendarFound != null)
                eventCalendarFound((AppointmentItem)p_objItem);
            else if (p_objItem is ContactItem && eventContactFound != null)
                eventContactFound((ContactItem)p_objItem);
            else if (p_objItem is TaskItem && eventTaskFound != null)
                eventTaskFound((TaskItem)p_objItem);
            else if (p_objItem is NoteItem && eventNoteFound != null)
                eventNoteFound((NoteItem)p_objItem);
            else if (p_objItem is JournalItem && eventJournalFound != null)
                eventJournalFound((JournalItem)p_objItem);
            else if (p_objItem is DistListItem && eventDistListFound != null)
                eventDistListFound(p_objItem);
        }

        public void StopReading()
        {
            m_blnStop = true;
        }
    }
}
