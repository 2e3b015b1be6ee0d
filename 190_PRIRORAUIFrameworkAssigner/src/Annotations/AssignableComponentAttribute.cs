/*
 * Marks a property with a component name, which the constructor stores once and Name returns
 * unchanged.
 */
using System;

namespace PRIRORA.UIFramework.Assigner.Annotations
{
    // Component
    [AttributeUsage(AttributeTargets.Property)]
    public class AssignableComponentAttribute : Attribute
    {
        private readonly string m_name;

        public AssignableComponentAttribute(string name)
        {
            m_name = name;
        }

        public string Name => m_name;
    }
}
