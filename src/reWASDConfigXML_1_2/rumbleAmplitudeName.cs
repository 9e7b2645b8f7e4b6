namespace reWASDConfigXML_1_2
{
    /// <summary>
    /// Four amplitude names, written in XML exactly as spelled here.
    /// </summary>
    public enum rumbleAmplitudeName
    {
        motor_left,
        motor_right,
        trigger_left,
        trigger_right,
    }
}
