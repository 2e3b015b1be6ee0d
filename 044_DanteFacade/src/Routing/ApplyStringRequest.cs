using System;

using msclr.interop;

namespace DanteFacade.Routing
{
    /// \brief Request to apply a string as a device configuration.
    ///
    /// Objects can be constructed and used with Device::ApplyStringAsync() method().
    public class ApplyStringRequest : RequestWithCallback<ApplyStringRequest>
    {
        public ApplyStringRequest(string value)
        {
            m_string = value;
        }

        /// <summary>
        /// Holds the managed form of the configuration string.
        /// </summary>
        public string String
        {
            get
            {
                return m_string;
            }
        }

        /// <summary>
        /// A native character pointer, exposed for passing to the native API.
        /// </summary>
        public unsafe sbyte* StringChars
        {
            get
            {
                return m_stringChars;
            }
        }

        private string m_string;
        private marshal_context m_marshalContext;
        /// <summary>
        /// This pointer is tied to the lifetime of the marshal context held alongside it.
        /// </summary>
        private unsafe sbyte* m_stringChars;
    }
}
