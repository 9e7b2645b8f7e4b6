namespace BelsaZo
{
    /// <summary>
    /// Local macro variables.
    /// </summary>
    public enum LocalVar
    {
        Temp3 = 34,
    }
}
