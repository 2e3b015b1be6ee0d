using PRIRORA.IONet.Domains;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.PriroraVendor.Annotations;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DraneNo.IODevice.Ownership
{
    /// <summary>
    /// A context where parameters are specified explicitly.
    /// </summary>
    public sealed class SpecifiedOwnershipContext<TParameterId> : IDisposable, IOwnershipContext
        where TParameterId : struct
    {
        #region Static variables

        /// <summary>
        /// Built once per TParameterId: only enum entries carrying SubjectToOwnershipAttribute are
        /// included.
        /// </summary>
        private static readonly HashSet<TParameterId> parameterIdsSubjectToOwnership =
            new HashSet<TParameterId>(AttributeHelpers.GetFromEnumEntries<TParameterId, SubjectToOwnershipAttribute>()
            .Where(p => p.Value != null).Select(p => p.Key));
        #endregion

        #region Instance variables

        /// <summary>
        /// Nulled by Dispose; SubjectDomains then yields an empty sequence instead of throwing.
        /// </summary>
        private Domain[]? domains;

        private Func<TParameterId, DeviceParameter>? getParameter;
        private LocalOwnershipStateDeviceParameter? parameter;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs the <see cref="SpecifiedOwnershipContext{TParameterId}"/> object with the specified <see cref="LocalOwnershipStateDeviceParameter"/> and <see cref="Domain"/>.
        /// </summary>
        /// <param name="stateParameter">The subject <see cref="LocalOwnershipStateDeviceParameter"/>.</param>
        /// <param name="subjectDomains">The subject <see cref="Domain"/> array.</param>
        /// <param name="getParameter">A <see cref="Func{T, TResult}"/> that gets an <see cref="DeviceParameter"/> from a value of type <typeparamref name="TParameterId"/>.</param>
        public SpecifiedOwnershipContext(LocalOwnershipStateDeviceParameter stateParameter, IEnumerable<Domain> subjectDomains, Func<TParameterId, DeviceParameter> getParameter)
        {
            // The domains are copied to an array so later changes to the caller's sequence do not
            // alter this context.
            this.parameter = stateParameter;
            this.getParameter = getParameter;
            this.domains = subjectDomains.ToArray();
        }
        #endregion
        #region Properties

        /// <summary>
        /// Gets a value indicating whether the ownership context contains a <see cref="LocalOwnershipStateDeviceParameter"/>
        /// with a formatted value of <see cref="OwnershipState.Mine"/>.
        /// </summary>
        public bool LocalHostIsOwner => LocalOwnershipStateParameter.FormattedValue == OwnershipState.Mine;

        /// <summary>
        /// Gets the subject <see cref="Domain"/> of the ownership context.
        /// </summary>
        public IEnumerable<Domain> SubjectDomains => domains ?? Enumerable.Empty<Domain>();
        #endregion

        #region IOwnershipContext
        /// <summary>
        /// Gets the <see cref="LocalOwnershipStateDeviceParameter"/> for which this instance is a context.
        /// </summary>
        public LocalOwnershipStateDeviceParameter LocalOwnershipStateParameter => parameter!;

        /// <summary>
        /// Gets all parameters subject to ownership.
        /// </summary>
        public IEnumerable<DeviceParameter> ParametersSubjectToOwnership => parameterIdsSubjectToOwnership.Select(getParameter ?? throw new ObjectDisposedException("OwnershipContext"));

        #endregion
        #region IDisposable
        /// <summary>
        /// Disposes this instance of <see cref="SpecifiedOwnershipContext{TParameterId}"/>, freeing resources.
        /// </summary>
        public void Dispose() => Dispose(true);

        private void Dispose(bool disposing)
        {
            // Dropping these references makes later use fail: ParametersSubjectToOwnership throws
            // ObjectDisposedException, and LocalOwnershipStateParameter returns null despite the
            // null-forgiving operator.
            if (disposing)
            {
                domains = null;
                getParameter = null;
                parameter = null;
            }
        }
        #endregion
    }
}
