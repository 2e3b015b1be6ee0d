/*
 * Converts an InstanceId into an OwnerId by reversing its device id bytes and reading them as a
 * UInt64.
 */
using System;
using System.Linq;
using DanteFacade;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation
{
    public static class OwnerIdExtensions
    {
        public static OwnerId ToOwnerId(this InstanceId instanceId)
        {
            byte[] m;
            if ((object)instanceId == null)
            {
                m = null;
            }
            else
            {
                DeviceId k = instanceId.DanteDeviceId;
                if ((object)k == null)
                {
                    m = null;
                }
                else
                {
                    byte[] l = ((ByteArrayId)k).Bytes;
                    if ((object)l == null)
                    {
                        m = null;
                    }
                    else
                    {
                        // BitConverter reads in the machine's native byte order. On a
                        // little-endian machine, the eight bytes 00..00 01 become 01 00..00 after
                        // reversal and read as 1. Arrays shorter than eight bytes make
                        // BitConverter throw.
                        m = l.Reverse().ToArray();
                    }
                }
            }

            byte[] n = m;
            ulong p;
            if (n != null)
            {
                p = BitConverter.ToUInt64(n, 0);
                return new OwnerId(p);
            }

            // A null instance, device id or byte array anywhere along the chain yields owner id 0.
            p = 0UL;
            return new OwnerId(p);
        }
    }
}
