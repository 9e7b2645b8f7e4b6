using System.Xml.Serialization;

namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// Adds a max string attribute and a hardware_apply bool attribute, which reads as false when
    /// absent; zones sit inside a wrapping zones element.
    /// </summary>
    public class trigger
    {
        [XmlAttribute]
        public triggerName name;

        [XmlAttribute]
        public string max;

        [XmlAttribute]
        public bool hardware_apply;

        public List<zone> zones = new List<zone>();

        public triggerAnalog analog = new triggerAnalog();

        public button button = new button();
    }
}
