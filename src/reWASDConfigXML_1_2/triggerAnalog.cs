namespace reWASDConfigXML_1_2
{
    /// <summary>
    /// Wraps one triggerAnalogMapping in a mapping element that is created up front.
    /// </summary>
    public class triggerAnalog
    {
        public triggerAnalogMapping mapping = new triggerAnalogMapping();
    }
}
