/*
 * Builds the Owner that identifies this host when claiming ownership. The name is the machine name
 * unless a non-empty ownership name is configured. A configured name is used as given, and the
 * configured shared flag decides whether the owner ID comes from the fixed shared instance ID or
 * from the ConMon client's own instance ID. Owners built from the machine name are cached per
 * name, while configured owners are rebuilt on every call. A missing prerequisite, such as an
 * unavailable ConMon client, an invalid name or an unusable instance ID, yields null, with an
 * error logged for all but the unavailable client.
 */
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.Severity;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.Ownership;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System;

namespace PRIRORA.DraneNo.IODevice.Ownership
{
    /// <summary>
    /// A singleton providing a view of the local host ownership information as it is detected.
    /// </summary>
    public sealed class LocalHostOwnership
    {
        #region Static variables
        private static readonly Lazy<LocalHostOwnership> _instance = new Lazy<LocalHostOwnership>(() => new LocalHostOwnership());

        private static readonly TraceSource Logger = new SeverityTraceSource("DraneNo.IODevice.Ownership.LocalHostOwnership", SourceLevels.Information);
        #endregion
        #region Constructors

        /// <summary>
        /// Cache of owners built from the machine name, keyed by that name; every read and write of
        /// it happens under ownerLock.
        /// </summary>
        readonly Dictionary<string, Owner> ownerForShareName = new Dictionary<string, Owner>();
        readonly object ownerLock = new object();

        /// <summary>
        /// Constructs the <see cref="LocalHostOwnership"/> singleton.
        /// </summary>
        LocalHostOwnership()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the singleton <see cref="LocalHostOwnership"/>.
        /// </summary>
        public static LocalHostOwnership Instance => _instance.Value;
        #endregion
        #region Local

        private static string MachineName => ProcessUtil.MachineName;
        #endregion
        #region Public methods

        /// <summary>Constructs an <see cref="Owner"/> representing the local host.</summary>
        /// <returns>An <see cref="Owner"/> representing the local host.</returns>
        public Owner? BuildOwner()
        {
            string ownershipName = MachineName;

            bool isShared = false;
            bool manualMode = false;
            var configOwnershipName = ConfiguredOwnershipProvider.Instance.OwnershipName;
            // A configured name switches to manual mode, while a null or empty one leaves the
            // machine name, isShared false and the cache in use.
            if (!string.IsNullOrEmpty(configOwnershipName))
            {
                ownershipName = configOwnershipName;
                isShared = ConfiguredOwnershipProvider.Instance.IsOwnershipShared;
                manualMode = true;
            }

            lock (ownerLock)
            {
                // Only the unconfigured path reads the cache, so a change to the configured name
                // or shared flag takes effect on the next call.
                if (!manualMode && !isShared && ownerForShareName.TryGetValue(ownershipName, out var cachedOwner))
                {
                    return cachedOwner;
                }
            }

            IProvidesConMonClient conMonClient = global::DraneNo.IODevice.IODeviceDanteEnvironment.Instance;
            // A null environment instance also fails this test, because ClientIsAvailable then
            // evaluates to null rather than true.
            if (conMonClient?.ClientIsAvailable != true)
            {
                return null;
            }

            #region Build a cached Owner

            if (!OwnerName.StringDefinesValidName(ownershipName))
            {
                Logger.TraceEvent(TraceEventType.Error, 0, "Machine name is not valid for ownership: \"" + ownershipName + "\".");
                return null;
            }

            OwnerId? ownerId;
            // For a shared owner, the ID is the fixed shared instance ID, so it does not depend on
            // this host's ConMon client.
            if (isShared)
            {
                ownerId = new OwnerId(ConfiguredOwnershipProvider.SharedDanteInstanceId);
            }
            else
            {
                var instanceId = ((DanteFacade.ConMon.Client)conMonClient.Client).InstanceId;
                if (instanceId is null)
                {
                    Logger.TraceEvent(TraceEventType.Error, 0, "Could not get the ConMon client instance ID.");
                    return null;
                }

                // A present but invalid instance ID is rejected before it is converted to an owner
                // ID.
                if (!instanceId.IsValid)
                {
                    Logger.TraceEvent(TraceEventType.Error, 0, "The ConMon client instance ID is not valid.");
                    return null;
                }

                ownerId = instanceId.ToOwnerId();
            }

            // Reached when the conversion of a valid instance ID yields no owner ID.
            if (ownerId is null)
            {
                Logger.TraceEvent(TraceEventType.Error, 0, "Could not get the owner ID from the ConMon client instance ID.");
                return null;
            }

            Logger.TraceEvent(TraceEventType.Verbose, 0, $"Local host owner is: (Name: \"{ownershipName}\", ID: {ownerId}).");
            var owner = new Owner(ownerId, new OwnerName(ownershipName), 0);
            // The lock is taken again only to store the result; the Owner itself is built outside
            // it.
            lock (ownerLock)
            {
                if (!manualMode && !isShared)
                {
                    ownerForShareName[ownershipName] = owner;
                }
            }

            return owner;
            #endregion
        }
        #endregion
    }
}
