namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// Three zone names, low, med and high, written exactly so in XML.
    /// </summary>
    public enum zoneName
    {
        low,
        med,
        high,
    }
}
