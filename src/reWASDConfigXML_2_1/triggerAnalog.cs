/*
 * Wraps a trigger's analog mapping in one mapping child element.
 */
namespace reWASDConfigXML_2_1
{
    public class triggerAnalog
    {
        public triggerAnalogMapping mapping = new triggerAnalogMapping();
    }
}
