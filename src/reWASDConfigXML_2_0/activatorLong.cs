namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// Adds nothing to activator; the distinct type is what activators.@long holds.
    /// </summary>
    public class activatorLong : activator
    {
    }
}
