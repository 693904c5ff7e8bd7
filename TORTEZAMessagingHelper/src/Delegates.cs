using TORTEZA.SysMessagingItems;

namespace TORTEZA.MessagingHelper
{
    /// <summary>
    /// Raised by a reader for each folder, before the items of that folder.
    /// </summary>
    public delegate void FolderFound(Folder p_objFolder);
    public delegate void ContactFound(ContactItem p_objContact);
    public delegate void CalendarFound(AppointmentItem p_objAppointment);
    public delegate void TaskFound(TaskItem p_objTask);
    public delegate void NoteFound(NoteItem p_objNote);
    public delegate void JournalFound(JournalItem p_objJournal);
}
