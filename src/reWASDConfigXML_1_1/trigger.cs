using System.Xml.Serialization;

namespace reWASDConfigXML_1_1
{
    /// <summary>
    /// One trigger by triggerName attribute, with a wrapped zones list, an analog mapping and a
    /// button child.
    /// </summary>
    public class trigger
    {
        [XmlAttribute]
        public triggerName name;

        public List<zone> zones = new List<zone>();

        public triggerAnalog analog = new triggerAnalog();

        public button button = new button();
    }
}
