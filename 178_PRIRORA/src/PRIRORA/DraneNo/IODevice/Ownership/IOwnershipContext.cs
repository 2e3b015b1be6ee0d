/*
 * One ownership scope: whether the local host owns it, the domains it covers, the parameter
 * holding local ownership state, and the device parameters it governs.
 */
using System.Collections.Generic;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice.Ownership.Control;

namespace PRIRORA.DraneNo.IODevice.Ownership
{
    public interface IOwnershipContext
    {
        bool LocalHostIsOwner { get; }
        IEnumerable<Domain> SubjectDomains { get; }
        LocalOwnershipStateDeviceParameter LocalOwnershipStateParameter { get; }
        IEnumerable<DeviceParameter> ParametersSubjectToOwnership { get; }
    }
}
