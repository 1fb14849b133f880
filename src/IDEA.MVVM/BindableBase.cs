using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IDEA.MVVM
{
    /// <summary>
    /// A base for view models: raises <see cref="PropertyChanged"/> when a property takes a new value.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores <paramref name="value"/> and raises <see cref="PropertyChanged"/>, only when it differs from the stored one.
        /// </summary>
        /// <returns>True when the value changed.</returns>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
