namespace JalraLia.NET.Common.Logging
{
    /// <summary>
    /// One trace session to run with logman: its name, the GUID of the ETW provider it collects,
    /// and whether it is set up to start with the next boot.
    /// </summary>
    public class LogmanListenerParameter
    {
        public string Name { get; set; }

        public string GUID { get; set; }

        public bool IsBootLogging { get; set; }
    }
}
