using System.Collections.ObjectModel;

namespace JalraLia.NET.Common.Utils.Clases
{
    /// <summary>
    /// Base of the observable collections that the compiler keeps; it adds nothing the callers use
    /// beyond ObservableCollection.
    /// </summary>
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
    }
}
