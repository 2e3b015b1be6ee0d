/*
 * Reads an instance field by name through reflection, searching from the object's runtime type up
 * through its base types. The first type that declares the field wins, so a derived field hides a
 * base field of the same name, and a FieldAccessException is thrown if no type in the chain
 * declares it.
 */
using System;
using System.Windows;
using System.Reflection;

namespace VirtualKeyboard
{
    internal static class ObjectReflectionExtensions
    {
        public static object GetFieldValue(this object Instance, string FieldName)
        {
            // use reflection to get the field value
            Type type = Instance.GetType();

            FieldInfo field = null;
            // GetField with NonPublic does not return private fields declared on a base class, so
            // each base type is searched in turn until one declares the field or the chain ends at
            // null.
            for (; type != null; type = type.BaseType)
            {
                field = type.GetField(FieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                    break;
            }

            // did we find something?
            if (field == null)
                throw new FieldAccessException("Field " + FieldName + " was not found on type " + Instance.GetType().ToString());

            // return the value
            return field.GetValue(Instance);
        }
    }
}
