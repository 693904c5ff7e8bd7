// Stand-in for the PST file writer: PST files are not rebuilt here. Each item is written as a readable
// XML file under CreateParams.DestinationFolderPath.
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;

namespace Stubs
{
    public class PstWriter : IWriter
    {
        private static readonly XmlSerializer m_objSerializer = new XmlSerializer(typeof(GenericMessageItem), SourceStore.ItemTypes);
        private int m_intItemNumber;

        public bool AddItem(Folder p_objFolder, CreateParams p_objCreateParams)
        {
            Directory.CreateDirectory(p_objCreateParams.DestinationFolderPath);
            GenericMessageItem objItem = p_objCreateParams.objGenericMsgItem;
            m_intItemNumber++;
            string strName = m_intItemNumber + "-" + Regex.Replace(objItem.Subject ?? "", @"[^\w\- ]", "_") + ".xml";
            using (FileStream objStream = File.Create(Path.Combine(p_objCreateParams.DestinationFolderPath, strName)))
                m_objSerializer.Serialize(objStream, objItem);
            return true;
        }
    }
}
