/*
 * Implements a "RESTart" command that asks the current Dante browser to restart browsing and
 * prints success or failure from the request's callback.
 */
using System;
using PRIRORA.CmdInterp;

namespace DanteDotNet.Diagnostics
{
    internal sealed class RestartCommand : PRIRORA.DanteDotNet.Diagnostics.Browsing.Command
    {
        public override Cmd Cmd => new Cmd(
            "RESTart", "Restart browsing using last used settings.",
            Restart);

        private void Restart()
        {
            PRIRORA.DanteDotNet.Browsing.Browser browser = PRIRORA.DanteDotNet.DanteAPI.Browser;
            DanteFacade.Browsing.RestartRequest request = new DanteFacade.Browsing.RestartRequest();
            // The callback is attached before RequestRestart so the browser can report back.
            // Restart itself prints nothing.
            request.Callback = delegate (DanteFacade.Browsing.RestartRequest response)
            {
                if (response.WasSuccessful)
                {
                    Console.WriteLine("Restart succeeded.");
                    return;
                }
                Console.WriteLine("Restart failed.");
            };
            browser.RequestRestart(request);
        }
    }
}
