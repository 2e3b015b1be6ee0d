namespace PRIRORA.IODevice.Behaviours
{
    using System;

    /// <summary>
    /// Attribute that associates a factory type with a <see cref="DeviceDriverBase"/>. Applied at the class level of
    /// the DeviceDriverBase class.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class FactoryAttribute : Attribute
    {
        private readonly Type m_factoryType;

        /// <summary>
        /// The type is stored unchecked, so nothing here confirms it is a factory.
        /// </summary>
        public FactoryAttribute(Type factoryType)
        {
            m_factoryType = factoryType;
        }

        /// <summary>
        /// The type of the factory associated with a <see cref="DeviceDriverBase"/>.
        /// </summary>
        public Type FactoryType { get { return m_factoryType; } }
    }
}
