namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// Three key actions; single_down keeps its underscore in XML.
    /// </summary>
    public enum activatorKeyAction
    {
        down,
        up,
        single_down,
    }
}
