using System;
using JalraLia.NET.Common.ViewModel.BindableBase;

namespace JalraLia.NET.Common.Utils.Clases
{
    /// <summary>
    /// A bindable object; PropertyChanged and OnPropertyChanged come from ZBindableBase.
    /// </summary>
    [Serializable]
    public abstract class NotifyPropertyChangedObject : ZBindableBase
    {
    }
}
