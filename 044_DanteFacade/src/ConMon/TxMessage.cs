/*
 * Outgoing ConMon message holding a vendor id, a payload, a description and an optional
 * destination device name. The named-device constructor also marshals that name to native chars,
 * which stay owned by a marshal_context held in the message.
 */
using msclr.interop;
using System;
using System.Text;

namespace DanteFacade.ConMon
{
    public class TxMessage
    {
        private string m_destinationDeviceName;

        /// <summary>
        /// Owns the native buffer behind m_destinationDeviceNameChars, so that pointer is only
        /// usable while this context is alive.
        /// </summary>
        marshal_context m_marshalContext;
        unsafe SByte* m_destinationDeviceNameChars;

        VendorId m_vendorId;
        MessagePayload m_payload;
        string m_description;

        /// <summary>
        /// With no destination name, DestinationDeviceName is empty and DestinationDeviceNameChars
        /// is null. A null vendor id or payload throws ArgumentNullException.
        /// </summary>
        public unsafe TxMessage(VendorId vendorId,
            MessagePayload payload,
            string description)
        {
            m_destinationDeviceName = string.Empty;
            m_marshalContext = null;
            m_destinationDeviceNameChars = null;
            m_vendorId = vendorId;
            m_payload = payload;
            m_description = description;
            if (vendorId == null)
            {
                throw new ArgumentNullException("vendorId");
            }
            if (payload == null)
            {
                throw new ArgumentNullException("payload");
            }
        }

        /// <summary>
        /// A message to the named device; the name is kept as native chars for the send.
        /// </summary>
        public unsafe TxMessage(string destinationDeviceName, VendorId vendorId, MessagePayload payload, string description)
            : this(vendorId, payload, description)
        {
            // A null name is turned into an empty string before it is marshaled.
            m_destinationDeviceName = destinationDeviceName ?? string.Empty;
            m_marshalContext = new marshal_context();
            m_destinationDeviceNameChars = m_marshalContext.marshal_as(m_destinationDeviceName);
        }

        public string DestinationDeviceName
        {
            get { return m_destinationDeviceName; }
        }

        public unsafe SByte* DestinationDeviceNameChars
        {
            get { return m_destinationDeviceNameChars; }
        }

        public VendorId VendorId
        {
            get { return m_vendorId; }
        }

        public MessagePayload Payload
        {
            get { return m_payload; }
        }

        /// <summary>
        /// For example, destination "amp1" and description "clocking query" give "[dst: amp1][dscr:
        /// clocking query]".
        /// </summary>
        public override string ToString()
        {
            string closeBracket = "]";
            var sb = new System.Text.StringBuilder();
            sb.
                Append("[dst: ").Append(m_destinationDeviceName).Append(closeBracket).
                Append("[dscr: ").Append(m_description).Append(closeBracket);
            return sb.ToString();
        }
    }
}
