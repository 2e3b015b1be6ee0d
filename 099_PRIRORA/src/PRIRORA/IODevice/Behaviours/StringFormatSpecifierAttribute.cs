namespace PRIRORA.IODevice.Behaviours
{
    using System;

    /// <summary>
    /// This string format specifier is used to format the returned response from the communications protocol attribute sent to a device driver.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class StringFormatSpecifierAttribute : Attribute
    {
        private readonly StringFormatSpecifier m_formatSpecifier;

        /// <summary>
        /// Only one specifier is allowed per target because AllowMultiple is false.
        /// </summary>
        public StringFormatSpecifierAttribute(StringFormatSpecifier formatSpecifier)
        {
            m_formatSpecifier = formatSpecifier;
        }

        public StringFormatSpecifier FormatSpecifier { get { return m_formatSpecifier; } }
    }
}
