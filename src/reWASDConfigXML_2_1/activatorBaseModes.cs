namespace reWASDConfigXML_2_1
{
    /// <summary>
    /// Three mode names, onetime, repeat and toggle, used as XML enum text.
    /// </summary>
    public enum activatorBaseModes
    {
        onetime,
        repeat,
        toggle,
    }
}
