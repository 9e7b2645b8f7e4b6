using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JalraLia.NET.Common.ViewModel.BindableBase
{
    /// <summary>
    /// Base of bindable objects: SetProperty stores a changed value and raises PropertyChanged.
    /// </summary>
    [Serializable]
    public abstract class ZBindableBase : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns false, and raises nothing, when the value equals the stored one.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Detaches every PropertyChanged handler.
        /// </summary>
        protected void ClearPropertyChangedHandlers()
        {
            PropertyChanged = null;
        }
    }
}
