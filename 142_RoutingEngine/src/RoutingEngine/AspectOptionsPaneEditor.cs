/*
 * Exposes a FILE console command that either reads all routes from an XML path or writes them to
 * it, through a ToolbarDesignerPaneEditor built over the router held by this class. The
 * SplitFunction property builds the command descriptor, whose handler Execute dispatches on the
 * action argument and reports failures on the console.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.RoutingEngine;

namespace RoutingEngine
{
    /// <summary>Read or write routes from a file.</summary>
    internal sealed class AspectOptionsPaneEditor
    {
        /// <summary>
        /// Handed to the ToolbarDesignerPaneEditor created on each run of the command.
        /// </summary>
        private readonly Router router;

        public AspectOptionsPaneEditor(Router router)
        {
            this.router = router;
        }

        /// <summary>
        /// A new Cmd is built on every get; both arguments are mandatory and Execute is the
        /// handler.
        /// </summary>
        public Cmd SplitFunction
        {
            get
            {
                return new Cmd("FILE",
                               "Read or write all routes from/to file.",
                               Execute,
                               new MandatoryArgument("action", "Either 'r' for read or 'w' for write"),
                               new MandatoryArgument("filepath", "Path of xml file to read from or write to."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            try
            {
                // With no filepath value the command does nothing and prints nothing.
                if (args.GetValueForArgument("filepath", out var path))
                {
                    args.GetValueForArgument("action", out var action);
                    // A fresh instance is made for each run and disposed when the switch ends,
                    // even if a read or write throws.
                    using (ToolbarDesignerPaneEditor routeFile = new ToolbarDesignerPaneEditor(router))
                    {
                        switch (action)
                        {
                            case "r":
                                // A false return means the load failed; the message echoes the
                                // path in quotes.
                                if (!routeFile.ConnectDevice(path))
                                    Console.WriteLine("Failed to load routes from path \"{0}\"", path);
                                break;

                            case "w":
                                if (!routeFile.SplitFunction(path))
                                    Console.WriteLine("Failed to write routes to path \"{0}\"", path);
                                break;

                            // Any action other than exactly lowercase "r" or "w", such as "R" or
                            // "read", lands here.
                            default:
                                Console.WriteLine("Read the manual");
                                break;
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                // Exceptions raised inside the try, whether from construction, reading or writing,
                // are reported by message only and not rethrown.
                Console.WriteLine(" Encountered an error: {0}", ex.Message);
            }
        }
    }
}
