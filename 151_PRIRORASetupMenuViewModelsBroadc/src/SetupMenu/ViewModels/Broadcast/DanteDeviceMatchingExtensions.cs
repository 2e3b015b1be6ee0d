/*
 * Matches a Dante device view model against either a remote device or device information. Both
 * overloads require equal classifications and equal names, comparing the view model's entered name
 * text with the other side's name. Null-conditional access turns any missing object or property
 * into null, and both helpers return false on a null on either side, so two missing values never
 * count as a match.
 */
using PRIRORA.IONet.ViewModels.Remotes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace SetupMenu.ViewModels.Broadcast
{
    internal static class DanteDeviceMatchingExtensions
    {
        public static bool IsClassificationEqual(this DanteDeviceViewModel danteDeviceViewModel,
            RemoteDeviceViewModel remoteDeviceViewModel)
            => (danteDeviceViewModel?.Classification, remoteDeviceViewModel?.Classification).ClassificationMatch()
                && (danteDeviceViewModel?.Name?.InputText, remoteDeviceViewModel?.DeviceDomain?.Name).NameEqual();

        public static bool IsClassificationEqual(this DanteDeviceViewModel danteDeviceViewModel,
            DanteDeviceInformation danteDeviceInformation)
            => (danteDeviceViewModel?.Classification, danteDeviceInformation?.Classification).ClassificationMatch()
                && (danteDeviceViewModel?.Name?.InputText, danteDeviceInformation?.Name).NameEqual();

        private static bool ClassificationMatch(this (Classification source, Classification checkAgainst) tuple)
        {
            if (tuple.source == null)
            {
                return false;
            }

            if (tuple.checkAgainst == null)
            {
                return false;
            }

            // Reached only when both sides are non-null, so Equals is never called on null.
            return tuple.source.Equals(tuple.checkAgainst);
        }

        private static bool NameEqual(this (string source, string checkAgainst) tuple)
        {
            if (tuple.source == null)
            {
                return false;
            }

            if (tuple.checkAgainst == null)
            {
                return false;
            }

            // String == is an ordinal, case-sensitive comparison, so "Mic" and "mic" do not match.
            return tuple.source == tuple.checkAgainst;
        }
    }
}
