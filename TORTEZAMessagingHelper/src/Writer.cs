using TORTEZA.SysMessagingItems;

namespace TORTEZA.Writer
{
    /// <summary>
    /// What a writer needs to write one item.
    /// </summary>
    public class CreateParams
    {
        public GenericMessageItem objGenericMsgItem;
        public string DestinationFileNameWithoutExtension;
        /// <summary>
        /// The destination folder the user chose.
        /// </summary>
        public string ShortFolderPath;
        public string TempStorageFolderPath;
        /// <summary>
        /// Destination folder \ file name \ folder path of the item.
        /// </summary>
        public string DestinationFolderPath;
    }

    public enum ItemType
    {
        MAIL,
        APPOINTMENT,
        CONTACT,
        TASK,
        JOURNAL,
        NOTE
    }

    /// <summary>
    /// What was written: the kind, folder and subject of an item.
    /// </summary>
    public class ItemInfo
    {
        public ItemType Type;
        public string FolderPath;
        public string Subject;
    }

    /// <summary>
    /// A writer of items into a file, such as a PST file.
    /// </summary>
    public interface IWriter
    {
        bool AddItem(Folder p_objFolder, CreateParams p_objCreateParams);
    }
}
