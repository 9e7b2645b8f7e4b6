namespace reWASDConfigXML_1_1
{
    public enum directionName
    {
        /// <summary>
        /// XML text must match these names exactly.
        /// </summary>
        up,
        down,
        left,
        right,
    }
}
