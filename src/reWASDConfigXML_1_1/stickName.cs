namespace reWASDConfigXML_1_1
{
    /// <summary>
    /// Two stick names, left and right, written as such in XML.
    /// </summary>
    public enum stickName
    {
        left,
        right,
    }
}
