using TORTEZA.MessagingHelper;

namespace TORTEZA.Reader
{
    /// <summary>
    /// A reader of one kind of mail store. ReadFile walks the store and raises one event per
    /// folder and per item, folders first; mails and distribution lists come untyped.
    /// </summary>
    public interface IReader
    {
        event FolderFound eGetFolder;
        event AttachmentFound1 eGetMail;
        event CalendarFound eventCalendarFound;
        event ContactFound eventContactFound;
        event TaskFound eventTaskFound;
        event NoteFound eventNoteFound;
        event JournalFound eventJournalFound;
        event AttachmentFound1 eventDistListFound;

        /// <summary>
        /// Number of items in the store, known once ReadFile has started.
        /// </summary>
        int ItemCount { get; }

        void ReadFile(string p_strFilePath);

        /// <summary>
        /// Makes ReadFile return before the next item.
        /// </summary>
        void StopReading();
    }
}
