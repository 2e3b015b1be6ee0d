/*
 * Implements a per-session authentication service that other network components call to subscribe,
 * unsubscribe, fetch keys or connection indexes, and check keys, passwords and whether they are
 * known. Every operation except AuthenticationVersion first compares the address the caller claims
 * with the address the call actually came from. On a mismatch, CheckForBadIpAddress logs and
 * records it, and the operation returns false, null or nothing. Otherwise the component type
 * string is parsed into NetworkComponentType and the work is handed to the shared
 * AuthenticationDatabase.Instance. A type that fails to parse yields the same failure values.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;

namespace PRIRORA.NetworkAuthentication
{
    /// <summary>
    /// PerSession gives each client session its own service instance, but all instances share the
    /// database singleton and the static trace source.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]  
    public class AuthenticationService : KeepAliveService, IAuthenticationService
    {
        /// <summary>
        /// Returned as-is by AuthenticationVersion, the only operation that skips the address
        /// check.
        /// </summary>
        public const int CurrentVersion = 8;

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AuthenticationService");

        public int AuthenticationVersion()
        {
            return CurrentVersion;
        }

        /// <summary>
        /// Subscribes with session id 0; SubscribeWithSessionId is the variant that takes a
        /// caller-supplied id.
        /// </summary>
        public void Subscribe(string ipAddress, string componentType)
        {
            if (CheckForBadIpAddress("Subscribe", ipAddress, componentType)) return;
            // The operation context is stored only after the address check, so a caller rejected
            // for a mismatched address cannot take the callbacks meant for that address.
            AuthenticationDatabase.Instance.StoreOperationContext(ipAddress, componentType);
            // The operation context is already stored at this point, even if the type string then
            // fails to parse and no subscription is made.
            NetworkComponentType requestingComponentType;
            // Enum.TryParse is case-sensitive here and also accepts numeric strings, so "5" parses
            // even when no member has that value. A null string simply returns false.
            if (Enum.TryParse(componentType, out requestingComponentType))
            {
                AuthenticationDatabase.Instance.Subscribe(ipAddress, requestingComponentType, 0);
            }
        }

        bool CheckForBadIpAddress(string call, string ipAddress, string componentType)
        {
            String callersIpAddress = GetCallersIpAddress();
            if (ipAddress != callersIpAddress)
            {
                // The mismatch is logged even when the component type cannot be parsed and nothing
                // is recorded.
                s_trace.TraceEvent(TraceEventType.Error, 0, "CheckForBadIpAddress: {0}: IP address mismatch. Passed {1} from {2}", call, ipAddress, callersIpAddress);
                NetworkComponentType requestingComponentType;
                if (Enum.TryParse(componentType, out requestingComponentType))
                {
                    // The record is keyed by the caller's real address, with the claimed address
                    // stored alongside it.
                    AuthenticationDatabase.Instance.SetBadIpAddress(callersIpAddress, requestingComponentType, ipAddress);
                }
                return true;
            }
            return false;
        }

        public bool CheckKeyValidity(string ipAddress, string componentType, int key)
        {
            if (CheckForBadIpAddress("CheckKeyValidity", ipAddress, componentType)) return false;
            NetworkComponentType requestingComponentType;
            // The && short-circuits, so the database is consulted only when the type parses.
            return (Enum.TryParse(componentType, out requestingComponentType) && AuthenticationDatabase.Instance.CheckKeyValidity(ipAddress, requestingComponentType, key));
        }

        public bool IsPasswordRequired(string ipAddress, string componentType)
        {
            if (CheckForBadIpAddress("IsPasswordRequired", ipAddress, componentType)) return false;
            NetworkComponentType requestingComponentType;
            return (Enum.TryParse(componentType, out requestingComponentType) && AuthenticationDatabase.Instance.IsPasswordNeeded(ipAddress, requestingComponentType));
        }

        /// <summary>
        /// A null result does not distinguish an address mismatch or an unparsable type from a null
        /// returned by the database.
        /// </summary>
        public int? GetKeyForIpAddress(string ipAddress, string componentType)
        {
            if (CheckForBadIpAddress("GetKeyForIpAddress", ipAddress, componentType)) return null;
            NetworkComponentType requestingComponentType;
            if (Enum.TryParse(componentType, out requestingComponentType))
            {
                return AuthenticationDatabase.Instance.GetKeyForIpAddress(ipAddress, requestingComponentType);
            }
            return null;
        }

        public int? GetKeyForIpAddressWithPassword(string ipAddress, string componentType, string password)
        {
            if (CheckForBadIpAddress("GetKeyForIpAddressWithPassword", ipAddress, componentType)) return null;
            NetworkComponentType requestingComponentType;
            if (Enum.TryParse(componentType, out requestingComponentType))
            {
                return AuthenticationDatabase.Instance.GetKeyForIpAddressWithPassword(ipAddress, requestingComponentType, password);
            }
            return null;
        }

        public bool CheckPasswordValidity(string ipAddress, string componentType, string password)
        {
            if (CheckForBadIpAddress("CheckPasswordValidity", ipAddress, componentType)) return false;
            NetworkComponentType requestingComponentType;
            return (Enum.TryParse(componentType, out requestingComponentType) && AuthenticationDatabase.Instance.CheckPasswordValidity(ipAddress, requestingComponentType, password));
        }

        /// <summary>
        /// The component type is used only for the mismatch record. It is not parsed, and the
        /// answer does not depend on the caller.
        /// </summary>
        public bool AreRemoteConnectionsAllowed(string ipAddress, string componentType)
        {
            if (CheckForBadIpAddress("AreRemoteConnectionsAllowed", ipAddress, componentType)) return false;
            return (AuthenticationDatabase.Instance.RemoteConnectionsAllowed());
        }

        public int? GetConnectionIndex(string ipAddress, string componentType)
        {
            if (CheckForBadIpAddress("GetConnectionIndex", ipAddress, componentType)) return null;
            NetworkComponentType requestingComponentType;
            if (Enum.TryParse(componentType, out requestingComponentType))
            {
                return AuthenticationDatabase.Instance.GetConnectionIndex(ipAddress, requestingComponentType);
            }
            return null;
        }

        /// <summary>
        /// Mirrors Subscribe but passes the caller's sessionId to the database instead of 0.
        /// </summary>
        public void SubscribeWithSessionId(string ipAddress, string componentType, int sessionId)
        {
            if (CheckForBadIpAddress("SubscribeWithSessionId", ipAddress, componentType)) return;
            // Same ordering as Subscribe: context stored after the address check.
            AuthenticationDatabase.Instance.StoreOperationContext(ipAddress, componentType);
            NetworkComponentType requestingComponentType;
            if (Enum.TryParse(componentType, out requestingComponentType))
            {
                AuthenticationDatabase.Instance.Subscribe(ipAddress, requestingComponentType, sessionId);
            }
        }

        /// <summary>
        /// Only the subscription is removed here; the context saved by StoreOperationContext is not
        /// touched by this method.
        /// </summary>
        public void Unsubscribe(string ipAddress, string componentType)
        {
            if (CheckForBadIpAddress("Unsubscribe", ipAddress, componentType)) return;
            NetworkComponentType requestingComponentType;
            if (Enum.TryParse(componentType, out requestingComponentType))
            {
                AuthenticationDatabase.Instance.Unsubscribe(ipAddress, requestingComponentType);
            }
        }

        public bool CheckWeAreKnownAbout(string ipAddress, string componentType)
        {
            if (CheckForBadIpAddress("CheckWeAreKnownAbout", ipAddress, componentType)) return false;
            NetworkComponentType requestingComponentType;
            // This returns false for an address mismatch, an unparsable type or a negative
            // database answer alike.
            return (Enum.TryParse(componentType, out requestingComponentType) && AuthenticationDatabase.Instance.AreWeKnownAbout(ipAddress, requestingComponentType));
        }
    }
}
