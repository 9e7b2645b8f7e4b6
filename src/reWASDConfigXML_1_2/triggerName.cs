namespace reWASDConfigXML_1_2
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
