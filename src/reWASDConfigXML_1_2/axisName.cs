namespace reWASDConfigXML_1_2
{
    /// <summary>
    /// Axis names, which XmlSerializer writes as the text x or y.
    /// </summary>
    public enum axisName
    {
        x,
        y,
    }
}
