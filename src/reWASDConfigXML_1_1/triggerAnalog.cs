namespace reWASDConfigXML_1_1
{
    /// <summary>
    /// Wraps one triggerAnalogMapping in a mapping element that is created up front.
    /// </summary>
    public class triggerAnalog
    {
        public triggerAnalogMapping mapping = new triggerAnalogMapping();
    }
}
