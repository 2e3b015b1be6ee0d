/*
 * Marks a property with a control name and an optional function name. The second constructor
 * builds the function name from an object's runtime type name, its ToString text and a suffix,
 * then passes that to the first constructor.
 */
using System;

namespace PRIRORA.UIFramework.Assigner.Annotations
{
    // Control
    [AttributeUsage(AttributeTargets.Property)]
    public class AssignableControlAttribute : Attribute
    {
        private readonly string m_controlName;
        private readonly string m_functionName;

        public AssignableControlAttribute(string controlName, string functionName = null)
        {
            m_controlName = controlName;
            m_functionName = functionName;
        }

        public AssignableControlAttribute(string controlName, object functionNameProvider, string functionNameSuffix = null)
            : this(controlName, GetTypeName(functionNameProvider, functionNameSuffix))
        {
        }

        private static string GetTypeName(object functionNameProvider, string functionNameSuffix)
        {
            var type = functionNameProvider?.GetType()?.ToString();
            var providedName = functionNameProvider?.ToString();
            var providedSuffix = functionNameSuffix ?? string.Empty;
            // String concatenation treats null as empty, so a null provider with no suffix yields
            // just "."; an enum value Fast of type N.Mode with suffix "On" yields "N.Mode.FastOn".
            var compoundName = type + "." + providedName + providedSuffix;
            return compoundName;
        }

        public string ControlName => m_controlName;
        public string FunctionName => m_functionName;
    }
}
