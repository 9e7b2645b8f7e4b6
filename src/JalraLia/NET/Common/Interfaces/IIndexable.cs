namespace JalraLia.NET.Common.Interfaces
{
    /// <summary>
    /// A container whose items are addressed by a key.
    /// </summary>
    public interface IIndexable<TValue, TKey>
    {
        TValue this[TKey key] { get; set; }
    }

    /// <summary>
    /// Untyped access to an IIndexable; a key of another type gives null.
    /// </summary>
    public interface IIndexable
    {
        object GetValueByKey(object key);
    }
}
