/*
 * The button, stick and trigger lists of a layer. XmlElement makes their items repeat directly,
 * with no wrapper element.
 */
using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    public class common
    {
        [XmlElement]
        public List<button> button = new List<button>();

        [XmlElement]
        public List<stick> stick = new List<stick>();

        [XmlElement]
        public List<trigger> trigger = new List<trigger>();
    }
}
