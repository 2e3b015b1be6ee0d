/*
 * Implements a "REDISCover" command that asks the current Dante browser to rediscover devices. The
 * outcome is reported from the request's callback, not when the request is sent.
 */
using System;
using PRIRORA.CmdInterp;

namespace DanteDotNet.Diagnostics
{
    internal sealed class RediscoverCommand : PRIRORA.DanteDotNet.Diagnostics.Browsing.Command
    {
        public override Cmd Cmd => new Cmd(
            "REDISCover", "Prompts discovery of devices that may have been missed.",
            Rediscover);

        private void Rediscover()
        {
            PRIRORA.DanteDotNet.Browsing.Browser browser = PRIRORA.DanteDotNet.DanteAPI.Browser;
            DanteFacade.Browsing.RediscoverRequest request = new DanteFacade.Browsing.RediscoverRequest();
            // The callback is set before the request is submitted, so it is in place whenever the
            // browser reports the result.
            request.Callback = delegate (DanteFacade.Browsing.RediscoverRequest response)
            {
                if (response.WasSuccessful)
                {
                    Console.WriteLine("Rediscovery succeeded.");
                    return;
                }
                Console.WriteLine("Rediscovery failed.");
            };
            browser.RequestRediscover(request);
        }
    }
}
