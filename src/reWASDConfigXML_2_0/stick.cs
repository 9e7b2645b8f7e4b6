using System.Xml.Serialization;

namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// Adds x_sensitivity and y_sensitivity string attributes and a mouse_sensitivity valueNode;
    /// every child starts non-null, so an absent element leaves an empty object.
    /// </summary>
    public class stick
    {
        [XmlAttribute]
        public stickName name;

        [XmlAttribute]
        public string x_sensitivity;

        [XmlAttribute]
        public string y_sensitivity;

        public button button = new button();

        public curves curves = new curves();

        public List<zone> zones = new List<zone>();

        public stickAnalog analog = new stickAnalog();

        public valueNode mouse_sensitivity = new valueNode();
    }
}
