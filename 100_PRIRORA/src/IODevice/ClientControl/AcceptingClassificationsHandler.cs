/*
 * Base for handlers that accept every classification they are given; the true return makes the
 * container remember them for the index.
 */
using PRIRORA.IODevice.ClientControl;
using PRIRORA.NetworkTypes.IODevice;

namespace IODevice.ClientControl
{
    internal abstract class AcceptingClassificationsHandler : ClassificationsHandler
    {
        protected AcceptingClassificationsHandler()
        {
        }

        public override bool HandleClassificationAtIndex(Classification classification, int index)
        {
            return true;
        }
    }
}
