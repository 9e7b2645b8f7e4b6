using System;
using JalraLia.NET.Common.ViewModel.BindableBase;

namespace XBEliteWPF.ViewModels.Base
{
    /// <summary>
    /// A bindable object that its owner disposes when it drops it; Dispose detaches every
    /// PropertyChanged handler, so the object no longer keeps its listeners alive.
    /// </summary>
    public abstract class ZBindable : ZBindableBase, IDisposable
    {
        public virtual void Dispose()
        {
            ClearPropertyChangedHandlers();
        }
    }
}
