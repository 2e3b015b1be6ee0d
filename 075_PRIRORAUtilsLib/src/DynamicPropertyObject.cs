using System;
using System.ComponentModel;
using System.Linq.Expressions;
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

        /// <summary>Raises <see cref="PropertyChanged"/> for the property the expression reads (() => Property).</summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }
    }
}
