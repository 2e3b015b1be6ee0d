/*
 * Groups, for one ownable item, the domains it covers, its local ownership state parameter, and
 * the parameters governed by that ownership. The constructor asserts that each argument is not
 * null and copies both sequences into new arrays. Later changes to the caller's collections
 * therefore do not reach the context, while the state parameter is shared by reference.
 * LocalHostIsOwner reads the parameter's current state each time it is asked.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UtilsLib;
using Domain = PRIRORA.IONet.Domains.Domain;

namespace PRIRORA.DraneNo.IODevice.Ownership
{
    public sealed class OwnershipContext : IOwnershipContext
    {
        private readonly IEnumerable<Domain> subjectDomains;

        private readonly LocalOwnershipStateDeviceParameter localOwnershipStateParameter;

        private readonly IEnumerable<DeviceParameter> parametersSubjectToOwnership;

        public OwnershipContext(IEnumerable<Domain> subjectDomains, LocalOwnershipStateDeviceParameter localOwnershipStateParameter, IEnumerable<DeviceParameter> parametersSubjectToOwnership)
        {
            PriroraAssert.Assert(subjectDomains != null);
            PriroraAssert.Assert(localOwnershipStateParameter != null);
            PriroraAssert.Assert(parametersSubjectToOwnership != null);
            // ToArray copies the sequence once here. A lazy query passed in is evaluated now, not
            // on each read of the property.
            this.parametersSubjectToOwnership = parametersSubjectToOwnership.ToArray();
            this.localOwnershipStateParameter = localOwnershipStateParameter;
            this.subjectDomains = subjectDomains.ToArray();
        }

        /// <summary>
        /// Computed on every read, so it follows state changes. Only Mine counts as ownership;
        /// Error does not.
        /// </summary>
        public bool LocalHostIsOwner => (LocalOwnershipStateParameter.FormattedValue == OwnershipState.Mine);

        public IEnumerable<Domain> SubjectDomains => this.subjectDomains;

        public LocalOwnershipStateDeviceParameter LocalOwnershipStateParameter => this.localOwnershipStateParameter;

        public IEnumerable<DeviceParameter> ParametersSubjectToOwnership => this.parametersSubjectToOwnership;
    }
}
