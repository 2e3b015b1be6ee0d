/*
 * Marks a property with a function name, which the constructor stores once and Name returns
 * unchanged.
 */
using System;

namespace PRIRORA.UIFramework.Assigner.Annotations
{
    // Function
    [AttributeUsage(AttributeTargets.Property)]
    public class AssignerFunctionNameAttribute : Attribute
    {
        private readonly string m_name;

        public AssignerFunctionNameAttribute(string name)
        {
            m_name = name;
        }

        public string Name => m_name;
    }
}
