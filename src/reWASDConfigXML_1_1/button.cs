/*
 * A button with an id attribute and a mapping child that is created up front.
 */
using System.Xml.Serialization;

namespace reWASDConfigXML_1_1
{
    public class button
    {
        [XmlAttribute]
        public string id;

        public mapping mapping = new mapping();
    }
}
