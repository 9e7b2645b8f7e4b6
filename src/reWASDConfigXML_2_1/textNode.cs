using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    /// <summary>
    /// An element whose text content is Value. A null Value writes an empty element.
    /// </summary>
    public class textNode
    {
        [XmlText]
        public string Value;
    }
}
