/*
 * Adds a console command that asks the shared browser to rediscover devices that may have been
 * missed. Rediscover builds a RediscoverRequest, attaches the callback from the Callbacks
 * singleton and submits it. The callback prints success or failure based on the request's
 * WasSuccessful flag.
 */
using System;
using PRIRORA.CmdInterp;

namespace DanteDotNet.Diagnostics
{
	internal sealed class BrowseForRediscovery : PRIRORA.DanteDotNet.Diagnostics.Browsing.Command
    {
		#region Constructor
        public BrowseForRediscovery()
        {
        }
		#endregion

		public override Cmd Cmd => new Cmd("REDISCover", "Prompts discovery of devices that may have been missed.", Rediscover);
		#region Private methods

		private void Rediscover()
        {
            PRIRORA.DanteDotNet.Browsing.Browser browser = PRIRORA.DanteDotNet.DanteAPI.Browser;
            DanteFacade.Browsing.RediscoverRequest rediscoverRequest = new DanteFacade.Browsing.RediscoverRequest();
            // The callback is set before the request is submitted, so the browser has it to report
            // the outcome through OnRediscovered.
            rediscoverRequest.Callback = Callbacks.Instance.OnRediscovered;
            browser.RequestRediscover(rediscoverRequest);
        }
		#endregion

		[Serializable]
		private sealed class Callbacks
		{
			public static readonly Callbacks Instance = new Callbacks();

			internal void OnRediscovered(DanteFacade.Browsing.RediscoverRequest request)
			{
				if (request.WasSuccessful)
				{
                    Console.WriteLine("Rediscovery succeeded.");
					return;
				}
                Console.WriteLine("Rediscovery failed.");
			}
		}
	}
}
