/*
 * Empty wraps a zero-length byte array; SessionData uses it when the native clock reference
 * pointer is null.
 */
namespace DanteFacade
{
    public partial class DanteClockGrandmasterUuid : ByteArrayId
    {
        private DanteClockGrandmasterUuid(byte[] bytes) : base(bytes)
        {
        }

        public static DanteClockGrandmasterUuid Empty = new DanteClockGrandmasterUuid(new byte[] { });
    }
}
