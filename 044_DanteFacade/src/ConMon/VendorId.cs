/*
 * Vendor identifier of LengthInBytes bytes. It can be read from native conmon_vendor_id_t memory,
 * built from a managed array that ValidateAndPad prepares, or written back to native memory with
 * CopyToUnmanaged.
 */
using System;

namespace DanteFacade.ConMon
{
    public class VendorId : ByteArrayId
    {
        internal unsafe VendorId(conmon_vendor_id_t* danteVendorId) :
            base((byte*)danteVendorId, VendorId.LengthInBytes)
        { }

        public VendorId(byte[] bytes) : base(ValidateAndPad(bytes, VendorId.LengthInBytes))
        { }

        internal unsafe void CopyToUnmanaged(conmon_vendor_id_t* vendorId)
        {
            if (vendorId == null)
            {
                throw new System.ArgumentNullException("vendorId");
            }
            // Throws if the base copy reports failure, so a caller never gets a partly written
            // native id back without an exception.
            if (!CopyToUnmanagedArray((byte*)vendorId, VendorId.LengthInBytes))
            {
                throw new ApplicationException("Failed to copy Vendor ID to unmanaged array");
            }
        }

        /// <summary>
        /// Byte count used by both constructors and by CopyToUnmanaged.
        /// </summary>
        public static ushort LengthInBytes = 8;

        /// <summary>
        /// Static initializers run in the order they appear, so LengthInBytes is already 8 when
        /// this Audinate instance is built.
        /// </summary>
        public unsafe static VendorId Audinate = new VendorId(Module1.CONMON_VENDOR_ID_AUDINATE);
    }
}
