/*
 * A button's id and description attributes, with one mapping child that starts empty.
 */
using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    public class button
    {
        [XmlAttribute]
        public string id;

        [XmlAttribute]
        public string description;

        public mapping mapping = new mapping();
    }
}
