/*
 * Adds a console command that asks the shared browser to restart browsing. It mirrors the
 * rediscover command, sending a RestartRequest whose callback prints whether WasSuccessful is set.
 */
using System;
using PRIRORA.CmdInterp;

namespace DanteDotNet.Diagnostics
{
	internal sealed class BrowseForRestart : PRIRORA.DanteDotNet.Diagnostics.Browsing.Command
    {
		#region Constructor
        public BrowseForRestart()
        {
        }
		#endregion

		public override Cmd Cmd => new Cmd("RESTart", "Restart browsing using last used settings.", Restart);
		#region Private methods

		private void Restart()
        {
            PRIRORA.DanteDotNet.Browsing.Browser browser = PRIRORA.DanteDotNet.DanteAPI.Browser;
            DanteFacade.Browsing.RestartRequest restartRequest = new DanteFacade.Browsing.RestartRequest();
            // The callback is set before RequestRestart, so the outcome is reported through
            // OnRestarted.
            restartRequest.Callback = Callbacks.Instance.OnRestarted;
            browser.RequestRestart(restartRequest);
        }
		#endregion

		[Serializable]
		private sealed class Callbacks
		{
			public static readonly Callbacks Instance = new Callbacks();

			internal void OnRestarted(DanteFacade.Browsing.RestartRequest request)
			{
				// Exactly one message is printed per outcome; the early return keeps the failure
				// line from following a success.
				if (request.WasSuccessful)
				{
                    Console.WriteLine("Restart succeeded.");
					return;
				}
                Console.WriteLine("Restart failed.");
			}
		}
	}
}
