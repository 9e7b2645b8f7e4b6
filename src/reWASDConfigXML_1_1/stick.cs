using System.Xml.Serialization;

namespace reWASDConfigXML_1_1
{
    /// <summary>
    /// One stick by stickName attribute, with button, curves and analog children and a zones list
    /// wrapped in a zones element.
    /// </summary>
    public class stick
    {
        [XmlAttribute]
        public stickName name;

        public button button = new button();

        public curves curves = new curves();

        public List<zone> zones = new List<zone>();

        public stickAnalog analog = new stickAnalog();
    }
}
