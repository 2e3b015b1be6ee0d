using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Permissions;
using PRIRORA.UtilsLib;
namespace PRIRORA.RoutingEngine.Validation
{
    /// <summary>
    /// Validates the creation of a route between a client and a devices by examining all tracked routes and permissions.
    /// </summary>
    public sealed class ClientValidator
    {
        private readonly PermissionsManager _permissionsManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientValidator"/> class.
        /// </summary>
        /// <param name="clientAddress">The client address.</param>
        /// <param name="targetAddress">The device.</param>
        internal ClientValidator(Address clientAddress, Address targetAddress)
        {
            // The permissions manager is taken once here, so every later check runs against this
            // same instance.
            _permissionsManager = NetManager.Instance.Permissions;

            ClientAddress = clientAddress;
            TargetAddress = targetAddress;

            // Routes are looked up against the redirected domain of the target, not the raw target
            // address, so routes made through a redirect still count.
            var redirectedDomain = NetManager.Instance.Domains.Redirector.GetRedirectedDomain(targetAddress);
            RoutesInvolvingTarget = RouteDatabase.Instance.GetRoutesToOrFrom(redirectedDomain.Address).ToArray();
            // Validation runs eagerly in the constructor, so Result and Permission are fixed from
            // the moment the object exists and never reflect later route or permission changes.
            Result = Validate();
        }

        /// <summary>
        /// Gets the client address.
        /// </summary>
        /// <value>The client address.</value>
        public Address ClientAddress { get; private set; }

        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <value>The device.</value>
        public Address TargetAddress { get; private set; }

        /// <summary>
        /// If validation was successful, returns a new permission was defined between client and device. While the
        /// semantics of the result can vary depending on the result, in most cases the permission returned can be
        /// considered to be the effective one that controls the requested client target route.
        /// </summary>
        /// <value>The permission.</value>
        public Permission Permission { get; private set; }

        /// <summary>
        /// Gets the routes involving the target domain.
        /// </summary>
        /// <value>The routes involving the target domain.</value>
        public Route[] RoutesInvolvingTarget { get; private set; }

        /// <summary>
        /// Gets the validation results.
        /// </summary>
        /// <value>The result.</value>
        public ValidationCodes Result { get; private set; }

        private ValidationCodes Validate()
        {
            var targetApplicablePermissions = _permissionsManager.Permissions.TargetingDomainsWithin(TargetAddress).ToArray();
            // With no permission covering the target, the client is granted full control: owned,
            // overriding.
            if (targetApplicablePermissions.Length == 0)
            {
                Permission = CreateFullControlPermission();
                return ValidationCodes.Permitted;
            }

            // An exclusivity result ends validation at once; in that case Permission is left
            // unset.
            var exclusivityCheckResult = targetApplicablePermissions.CheckExclusivity(ClientAddress);
            if (exclusivityCheckResult.HasBitFlag(ValidationCodes.Exclusive))
            {
                return exclusivityCheckResult;
            }

            var clientApplicablePermissions = targetApplicablePermissions.ApplyingTo(ClientAddress).ToArray();
            // Permissions exist on the target but none apply to this client, which is treated the
            // same as unrestricted access.
            if (clientApplicablePermissions.Length == 0)
            {
                Permission = CreateFullControlPermission();
                return ValidationCodes.Permitted;
            }

            // The first permission after ordering by domain becomes the effective one for the rest
            // of the checks.
            Permission = clientApplicablePermissions.OrderByDomain().First();

            // Without existing routes there is nothing to conflict with, so the effective
            // permission is enough.
            if (RoutesInvolvingTarget.Length == 0)
            {
                return ValidationCodes.Permitted;
            }

            var result = ValidationCodes.Permitted;
            var ownedPermissions = targetApplicablePermissions.WithOwnerLevel(OwnerLevel.Owned).ToArray();
            var ownedRoutes = RoutesInvolvingTarget.CrossReferenceByClient(ownedPermissions).ToArray();
            var guestPermissions = targetApplicablePermissions.WithOwnerLevel(OwnerLevel.Guest).ToArray();
            switch (Permission.OwnerLevel)
            {
                case OwnerLevel.Guest:
                    // A guest is overridden only by guest routes whose permission has overriding
                    // priority; normal-priority guest routes do not block it.
                    if (RoutesInvolvingTarget.CrossReferenceByClient(guestPermissions.WithPriority(Priority.Overriding)).Any())
                    {
                        result |= ValidationCodes.Overriden | ValidationCodes.ExistingGuestRoutes;
                    }

                    // Existing owner routes always override a guest.
                    if (ownedPermissions.Length != 0 && ownedRoutes.Length != 0)
                    {
                        result |= ValidationCodes.Overriden | ValidationCodes.ExistingOwnerRoutes;
                    }

                    break;

                case OwnerLevel.Owned:
                    if (RoutesInvolvingTarget.CrossReferenceByClient(guestPermissions).Any())
                    {
                        result |= ValidationCodes.ExistingGuestRoutes;
                    }

                    if (ownedPermissions.Length != 0 && ownedRoutes.Length != 0)
                    {
                        switch (Permission.Priority)
                        {
                            case Priority.Normal:
                                // A normal-priority owner is overridden only when another owner's
                                // route holds overriding priority.
                                if (ownedRoutes.CrossReferenceByClient(ownedPermissions.WithPriority(Priority.Overriding)).Any())
                                {
                                    result |= ValidationCodes.Overriden | ValidationCodes.ExistingOwnerRoutes;
                                }

                                break;

                            case Priority.Overriding:
                                // An overriding owner only records that owner routes exist and is
                                // never marked overridden itself.
                                result |= ValidationCodes.ExistingOwnerRoutes;
                                break;

                            default:
                                PriroraAssert.Assert(false, "Invalid priority level for permission " + Permission);
                                break;
                        }
                    }

                    break;

                default:
                    PriroraAssert.Assert(false, "Invalid ownership level for permission " + Permission);
                    // An unknown ownership level returns None, so none of the accumulated flags
                    // leak out.
                    return ValidationCodes.None;
            }

            return result;
        }

        private Permission CreateFullControlPermission()
        {
            return new Permission(ClientAddress, TargetAddress, OwnerLevel.Owned, Priority.Overriding, ControlLevel.FullControl);
        }
    }
}
