/*
 * Base type for the activator kinds, holding mode, timing and description as raw string
 * attributes; key, rumble, pause and break items appear as repeated child elements, each item type
 * with its own order attribute.
 */
using System.Xml.Serialization;

namespace reWASDConfigXML_2_0
{
    public class activator
    {
        [XmlAttribute]
        public string mode;

        [XmlAttribute]
        public string times;

        [XmlAttribute]
        public string pause1;

        [XmlAttribute]
        public string delay;

        [XmlAttribute]
        public string description;

        [XmlElement]
        public List<activatorKey> key = new List<activatorKey>();

        [XmlElement]
        public List<activatorRumble> rumble = new List<activatorRumble>();

        [XmlElement]
        public List<activatorPause> pause = new List<activatorPause>();

        /// <summary>
        /// The @ prefix lets the C# keyword serve as the field name, so the element is read and
        /// written as break.
        /// </summary>
        [XmlElement]
        public List<activatorBreak> @break = new List<activatorBreak>();
    }
}
