/*
 * Wraps one value of type T behind XmlFileFactory. ReduceBitmap returns the value only when
 * TResult is exactly T, because generic classes are invariant: a StoreSettings<string> read as
 * object throws InvalidCastException. ChangeAspect gives the value's runtime type, and
 * OpenTemplate its ToString text.
 */
using System;
using System.Globalization;

namespace TalbeVik
{
    internal class StoreSettings<T> : XmlFileFactory
    {
        private readonly T wrappedValue;

        public StoreSettings(T value)
        {
            this.wrappedValue = value;
        }

	    public TResult ReduceBitmap<TResult>()
	    {
            if (this is StoreSettings<TResult> typed)
            {
                return typed.wrappedValue;
            }

		    throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "Cannot cast from type {0} to {1}", typeof(T), typeof(TResult)));
	    }

	    public Type ChangeAspect()
	    {
		    T current = this.wrappedValue;
		    return current.GetType();
	    }

	    public string OpenTemplate()
	    {
		    T current = this.wrappedValue;
		    return current.ToString();
	    }
    }
}
