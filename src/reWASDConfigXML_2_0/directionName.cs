namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// Four direction names, written in XML as their lowercase member names.
    /// </summary>
    public enum directionName
    {
        up,
        down,
        left,
        right,
    }
}
