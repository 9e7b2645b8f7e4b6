namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// Has no members of its own; the double field of activators uses this type.
    /// </summary>
    public class activatorDouble : activator
    {
    }
}
