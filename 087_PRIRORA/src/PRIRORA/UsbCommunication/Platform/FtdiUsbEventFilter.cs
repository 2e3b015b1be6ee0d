/*
 * Filters USB events raised by the shared UsbEventHandler singleton and passes on only those whose
 * vendor and product IDs equal the two constants. The static constructor registers PublishQueue
 * with the singleton the first time the class is touched. Stop unregisters it, after which nothing
 * more is forwarded. On a match, PublishQueue invokes every FtdiUsbEventOccurred subscriber with a
 * null sender and the original event arguments.
 */
using System;
using System.Management;
using System.Threading;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.UsbCommunication.Platform
{
    public static class FtdiUsbEventFilter
    {
        private const Int32 VID = 0x0403;
        private const Int32 PID = 0x6011;

        private static EventHandler _ftdiUsbEventOccurred;

        static FtdiUsbEventFilter()
        {
            Singleton<UsbEventHandler>.Instance.AddUSBHandler(PublishQueue);
        }

        public static void Stop()
        {
            Singleton<UsbEventHandler>.Instance.RemoveUSBHandler(PublishQueue);
        }

        private static void PublishQueue(Object sender, EventArrivedEventArgs e)
        {
            var match = IsFtdiUsbEvent(e);

            if (!match)
            {
                return;
            }

            OnFtdiUsbEventOccurred(e);
        }

        private static Boolean IsFtdiUsbEvent(EventArrivedEventArgs e)
        {
            Int32 vid;
            Int32 pid;

            Singleton<UsbEventHandler>.Instance.GetVidPid(e, out vid, out pid);

            return vid == VID && pid == PID;
        }

        public static event EventHandler FtdiUsbEventOccurred
        {
            add
            {
                // Lock-free update: combine with a snapshot, and store the result only if no other
                // thread changed the field in the meantime; otherwise retry.
                while (true)
                {
                    var expected = _ftdiUsbEventOccurred;
                    var rnd = Delegate.Combine(expected, value) as EventHandler;

                    if (Interlocked.CompareExchange(ref _ftdiUsbEventOccurred, rnd, expected) == expected)
                    {
                        break;
                    }
                }
            }

            remove
            {
                while (true)
                {
                    var expected = _ftdiUsbEventOccurred;
                    var rnd = Delegate.Remove(expected, value) as EventHandler;

                    if (Interlocked.CompareExchange(ref _ftdiUsbEventOccurred, rnd, expected) == expected)
                    {
                        break;
                    }
                }
            }
        }

        private static void OnFtdiUsbEventOccurred(EventArrivedEventArgs e)
        {
            // The field is read once here, so a concurrent unsubscribe cannot null it between
            // check and call.
            _ftdiUsbEventOccurred?.Invoke(null, e);
        }
    }
}
