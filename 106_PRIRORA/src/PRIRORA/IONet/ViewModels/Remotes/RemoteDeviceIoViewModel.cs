/*
 * Builds a view model for the input or output side of one remote device. GetViewModelHavingIoStyle
 * looks through a sub-host's sub-domains for one whose name contains "Input" or "Output", and
 * calls the private constructor only once it has a Slot. The constructor wraps the sub-host as the
 * parent domain, turns the slot's Io children into routable domain view models, and adds both as
 * children. An Io with exactly one sub-domain gives one entry with no channel number; otherwise
 * each sub-domain gets its own numbered entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.IONet.Domains;
using PRIRORA.IONet.ViewModels.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.TalbeVik.IO;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;

namespace PRIRORA.IONet.ViewModels.Remotes
{
    public sealed class RemoteDeviceIoViewModel : DeviceIoViewModelBase
    {
        #region Construction

        /// <summary>
        /// Only GetViewModelHavingIoStyle calls this, and it has already returned null when no slot
        /// matched, so slotDomain arrives non-null.
        /// </summary>
        private RemoteDeviceIoViewModel(SubHost subHostDomain, PRIRORA.IONet.Domains.Slot slotDomain)
        {
            PriroraAssert.Assert(subHostDomain != null, "subHostDomain is null");
            PriroraAssert.Assert(slotDomain != null, "slotDomain is null");

            // ParentDomain must be set here, because Name reads from it.
            AddChildren(ParentDomain = new DomainViewModel(subHostDomain));
            AddChildren(RoutableDomains = generateIODeviceDomains(slotDomain).BuildReadOnlyObservableCollection());
        }

        #endregion

        #region Public Properties

        public override string Name
        {
            get { return ParentDomain.Name; }
        }

        #endregion

        #region Private Static Methods

        /// <summary>
        /// Maps a style to the substring searched for in slot names. None fails the assertion, and
        /// any value other than Input or Output throws ArgumentOutOfRangeException.
        /// </summary>
        private static string determineIoString(IoStyle ioStyle)
        {
            PriroraAssert.Assert(ioStyle != IoStyle.None);

            string result;

            switch (ioStyle)
            {
                case IoStyle.Input:
                    result = "Input";
                    break;
                case IoStyle.Output:
                    result = "Output";
                    break;
                default:
                    throw new ArgumentOutOfRangeException("ioStyle");
            }

            PriroraAssert.Assert(!String.IsNullOrEmpty(result), "result is null or empty");

            return result;
        }

        #endregion

        #region Static Methods

        internal static RemoteDeviceIoViewModel GetViewModelHavingIoStyle(SubHost subHostDomain, IoStyle ioStyle)
        {
            PriroraAssert.Assert(subHostDomain != null, "subHostDomain is null");
            PriroraAssert.Assert(ioStyle != IoStyle.None, "ioStyle is null");

            var domainCollection = subHostDomain.SubDomains;

            // A sub-host with no sub-domains yields null rather than an exception, so callers must
            // handle null.
            if (domainCollection == null)
                return null;

            var ioString = determineIoString(ioStyle);

            // Only the first sub-domain whose name contains the string is considered. If that one
            // is not a Slot, the cast gives null and the method returns null without checking
            // later matches.
            var slotDomain = domainCollection.FirstOrDefault(d => d.Name.Contains(ioString)) as Slot;

            if (slotDomain == null)
                return null;

            return new RemoteDeviceIoViewModel(subHostDomain, slotDomain);
        }

        private static IEnumerable<IoManagementDomainViewModel> generateIODeviceDomains(Slot slotDomain)
        {
            var retVal = new List<IoManagementDomainViewModel>();

            foreach (var ioDomain in
                from ioDomain in slotDomain.SubDomains.Where(d => d is Io)
                select ioDomain)
            {
                var slotIoDomain = ioDomain as Io;

                if (slotIoDomain != null)
                {
                    // Since a subHost can only have 1 slot, only the ioDomain level has any meaningful index.
                    // The way we regroup AES67 recvrs...we only have one index at the device level (0) and then 
                    // only an actual index at the stream level.  So if there is only one Io, i.e. there is no stream
                    // then do not do our fancy regrouping stuff.

                    if (slotIoDomain.SubDomains.Count() == 1)
                    {
                        // With a single sub-domain the Io itself becomes the entry, and its
                        // channel number is left null.
                        retVal.Add(new IoManagementDomainViewModel(slotIoDomain, null));
                    }
                    else
                    {
                        foreach (var ioSubDomain in slotIoDomain.SubDomains)
                        {
                            // Each sub-domain becomes its own entry, and its channel number is
                            // derived from both the Io's index and the sub-domain's index.
                            retVal.Add(new IoManagementDomainViewModel(ioSubDomain, AesAudioHelpers.GetMonoChannelNumber(slotIoDomain.Index, ioSubDomain.Index)));
                        }
                    }
                }
            }

            // The list is fully built here, so every view model is created before the caller wraps
            // it in a read-only observable collection.
            return retVal;
        }

        #endregion
    }
}
