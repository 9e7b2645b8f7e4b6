namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// Two trigger names, left and right, used as XML enum text.
    /// </summary>
    public enum triggerName
    {
        left,
        right,
    }
}
