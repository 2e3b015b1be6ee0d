/*
 * Implements the callback contract that the authentication server calls on a client. It reports a
 * version, hands disconnect requests to the NetworkAuthenticationClient singleton, and answers
 * status probes. With ConcurrencyMode.Single, callbacks are handled one at a time.
 */
using System;
using System.Linq;
using System.Timers;
using System.ServiceModel;
using System.Net.NetworkInformation;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.NetworkAuthentication
{
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Single)]
    class AuthenticationServiceCallback : KeepAliveService, IAuthenticationServiceCallback
    {
        public const int CurrentVersion = 1;

        public int AuthenticationCallbackVersion()
        {
            return CurrentVersion;
        }

        public void PleaseDisconnect(string ipAddress, string networkComponentType)
        {
            NetworkAuthenticationClient.Instance.HandlePleaseDisconnect(ipAddress, networkComponentType);
        }

        public string CheckStatus(string ipAddress, string networkComponentType)
        {
            // Returns a fixed reply whatever the arguments are.
            return "Status OK";
        }
    }
}
