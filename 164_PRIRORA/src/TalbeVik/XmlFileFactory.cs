/*
 * Contract for a wrapped value: typed read-back, runtime type and text form.
 */
using System;

namespace TalbeVik
{
    internal interface XmlFileFactory
    {
	    T ReduceBitmap<T>();
	    Type ChangeAspect();
	    string OpenTemplate();
    }
}
