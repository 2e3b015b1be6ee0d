using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Base of objects whose properties change while bound: raises <see cref="PropertyChanged"/> for the property
    ///     that a derived class names (by default the calling property).
    /// </summary>
    public abstract class DynamicPropertyObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
