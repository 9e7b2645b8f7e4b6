namespace JalraLia.NET.Common.Interfaces
{
    /// <summary>
    /// Marks the service contracts that one process of the program offers another over WCF.
    /// </summary>
    public interface IInterProcessCommunicationServiceWCF
    {
    }
}
