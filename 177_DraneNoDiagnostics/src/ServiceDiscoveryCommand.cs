/*
 * Defines three stateless command classes, each exposing a console command whose handler forwards
 * to the ServiceDiscoveryManager singleton. The invoke command requests one browse, while the
 * start and stop commands control a repeating browse timer. Because no instance holds state, every
 * instance of a class behaves the same.
 */
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.DraneNo;
using System.ComponentModel.Composition;

namespace DraneNo.Diagnostics
{
    internal class BrowseInvokeCommand
    {
        public BrowseInvokeCommand()
        {
           
        }

        internal CmdBase GetCommand()
        {
            return new Cmd(
                    "INVoke",
                    "Request a Service Discovery Browse",
                    Execute
                    );
        }



        private void Execute()
        {
            // This requests a single browse through the singleton, independent of whether the
            // timer loop is running.
            ServiceDiscoveryManager.Instance.BrowseInvoke();
        }

    }

    internal class BrowseStartCommand
    {
        public BrowseStartCommand() 
        {
           
			
        }

        internal CmdBase GetCommand()
        {
            return new Cmd(
                "STArt",
                "Start a Service Discovery Browse loop",
                Execute
                );
        }

        private void Execute()
        {
            // This starts the timer that repeats browsing until the stop command is issued.
            ServiceDiscoveryManager.Instance.BrowseStartTimer();
        }
    }

    internal class BrowseStopCommand 
	{
		public BrowseStopCommand() 
		{
			
		}

        public CmdBase GetCommand()
        {
            return new Cmd(
                "STOp",
                "Stop a Service Discovery Browse loop",
                Execute
                );
        }

        private void Execute()
        {
            // This stops the timer that the start command began.
            ServiceDiscoveryManager.Instance.BrowseStopTimer();
        }
    }
}
