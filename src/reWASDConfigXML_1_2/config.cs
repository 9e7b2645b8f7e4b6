namespace reWASDConfigXML_1_2
{
    /// <summary>
    /// Holds global settings as child elements: valueNode fields carry a value attribute, textNode
    /// fields carry plain text, and each starts non-null, so a missing element leaves an empty
    /// node.
    /// </summary>
    public class config
    {
        public valueNode mouse_sensitivity = new valueNode();

        public valueNode mouse_deflection = new valueNode();

        public valueNode mouse_acceleration = new valueNode();

        public valueNode wheel_deflection = new valueNode();

        public textNode process_name = new textNode();

        public textNode comment = new textNode();

        public textNode app_name = new textNode();

        public textNode author = new textNode();
    }
}
