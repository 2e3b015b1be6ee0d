/*
 * Expands one terminal command into a series of routes by substituting each integer from a minimum
 * to a maximum index for the ".X" marker in a source and a destination specifier. ResolveDevice
 * describes the command and its arguments to the command interpreter and binds MakeRange as its
 * handler. MakeRange reads the arguments and then works through the index range on a background
 * task. Each source and destination pair is parsed as an address or resolved as a domain name
 * through the shared router, then handed to its routing server, and each result is printed to the
 * console.
 */
using PRIRORA.CmdInterp;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;
using System;
using System.Text;
using System.Threading.Tasks;

namespace PRIRORA.RoutingEngine
{
    internal sealed class MakeRangeCommand
    {
        public MakeRangeCommand(Router router)
        {
            this.router = router;
        }

        /// <summary>
        /// Each read builds a new Cmd. The argument name constants passed here are the same keys
        /// that MakeRange uses to read the values back, so renaming one must keep both sides in
        /// step.
        /// </summary>
        public Cmd ResolveDevice
        {
            get
            {
                return new Cmd(
                    "MAKERange",
                    "Make routes between contiguous sources and destinations.",
                    MakeRange,
                    new MandatoryArgument(SourceArgumentName, @"Domain name or address of the sources ('host.subhost.slot.name[.component]'), where ""X"" specifies the range element."),
                    new MandatoryArgument(DestinationArgumentName, @"Domain name or address of the destination ('host.subhost.slot.name[.component]'), where ""X"" specifies the range element."),
                    new MandatoryArgument(MinIndexArgumentName, "Minimum value for X."),
                    new MandatoryArgument(MaxIndexArgumentName, "Maximum value for X."),
                    new SwitchValueArgument(
                        'c', ClientArgumentName,
                        "Domain name or host ID of the client of the route (local host if not specified)"),
                    new SwitchArgument('r', ReplaceArgumentName,
                        "Whether to replace existing routes automatically if necessary."));
            }
        }

        private void MakeRange(UserArgumentValues values)
        {
            try
            {
                if (!values.GetValueForArgument(SourceArgumentName, out var sourcesSpecifier))
                {
                    PriroraAssert.Assert(false, "Source I/O argument not supplied");
                }
                // This check only prints a message and execution continues. Without ".X" the later
                // Replace leaves the specifier unchanged, so every index would reuse the same
                // source.
                if (!sourcesSpecifier.Contains(".X"))
                {
                    Console.WriteLine("Source range element not found");
                }

                if (!values.GetValueForArgument(DestinationArgumentName, out var destinationsSpecifier))
                {
                    PriroraAssert.Assert(false, "Destination I/O argument not supplied");
                }
                if (!destinationsSpecifier.Contains(".X"))
                {
                    Console.WriteLine("Destination range element not found");
                }

                if (!values.GetInt32ValueForArgument(MinIndexArgumentName, out var maybeFromIndex))
                {
                    PriroraAssert.Assert(false, "Min index argument not supplied");
                }

                if (!values.GetInt32ValueForArgument(MaxIndexArgumentName, out var toIndex))
                {
                    PriroraAssert.Assert(false, "Max index argument not supplied");
                }

                // Without the -c switch, the local host's name becomes the client. Only the
                // domain-name path below uses it, apart from the failure messages.
                if (!values.GetValueForArgument(ClientArgumentName, out var client))
                {
                    client = NetManager.Instance.LocalName;
                }

                // Replace mode depends only on whether the -r switch is present. It has no value.
                var replaceMode = values.ArgumentIsPresent(ReplaceArgumentName);

                // The loop runs on a background task, so the command returns before any route is
                // made. The surrounding catch sees only failures while reading arguments or
                // starting the task. Errors inside the loop are reported by the inner catch.
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("Make Routes from Terminal");

                        // The range includes both ends. With min 1 and max 3, the loop runs for 1,
                        // 2 and 3. If min is greater than max, it makes no routes.
                        for (int rangeElement = maybeFromIndex; rangeElement <= toIndex; ++rangeElement)
                        {
                            // Every ".X" occurrence is replaced. For example, "h.s.slot.in.X" at
                            // index 2 becomes "h.s.slot.in.2". The destination is rewritten the
                            // same way.
                            var sourceSpecifier =
                                sourcesSpecifier.Replace(".X", string.Format(".{0}", rangeElement));

                            var destinationsSpecifier2 = destinationsSpecifier.Replace(".X", string.Format(".{0}", rangeElement));

                            AddressedRoutesSpecifier routesSpecifier;
                            Address sourceIOAddress;
                            Address destinationIOAddress;
                            // If the source parses as an address, the destination must parse too,
                            // and the routes are addressed directly without client, layer or
                            // replace mode. Otherwise both are treated as domain names and
                            // resolved through the router.
                            if (Address.TryParse(sourceSpecifier, out sourceIOAddress))
                            {
                                if (!Address.TryParse(destinationsSpecifier2, out destinationIOAddress))
                                {
                                    Console.WriteLine(" Failed to resolve {0} and {1} for {2}.",
                                        sourceSpecifier,
                                        destinationsSpecifier2,
                                        client);
                                    // Returning here ends the whole task, so the rest of the range
                                    // is skipped after the first pair that fails to resolve.
                                    return;
                                }

                                routesSpecifier = new AddressedRoutesSpecifier(sourceIOAddress, destinationIOAddress);
                            }
                            else
                            {
                                // Domain-named routes always use layer ML3. With -r set, replace
                                // mode becomes All, otherwise None.
                                var specifier = new NamedRoutesSpecifier(new DomainName(sourceSpecifier),
                                        new DomainName(destinationsSpecifier2))
                                {
                                    ClientName = new DomainName(client),
                                    Layer = Layers.ML3,
                                    ReplaceMode = replaceMode ? ReplaceMode.All : ReplaceMode.None
                                };

                                // The router resolves the named specifier into an addressed one.
                                // Any result other than Ok stops the range, as the address path
                                // does.
                                var result = global::RoutingEngine.RouterExtensions
                                    .ResolveToAddressedRoutesSpecifier(router, specifier, out routesSpecifier);

                                if (result != Result.Ok)
                                {
                                    Console.WriteLine(@" Failed to resolve {0} and {1} for {2}; returned: {3}",
                                        sourceSpecifier,
                                        destinationsSpecifier2,
                                        client, result);
                                    return;
                                }
                            }

                            // The routing server's responses are joined with no separator, and the
                            // joined text is printed as one line for this index.
                            var responses = router.RoutingServer.MakeRoutes(routesSpecifier);

                            var result_string = new StringBuilder();
                            foreach (var result in responses)
                            {
                                result_string.Append(result);
                            }

                            Console.WriteLine(@" Make route between {0} and {1}; returned: {2}", sourceSpecifier, destinationsSpecifier2,
                                result_string);
                        }
                    }
                    catch (Exception exception)
                    {
                        Console.WriteLine(" Make Routes from Terminal: {0}", exception);
                    }
                    finally
                    {
                        // The debug name is cleared in finally, so it is removed even when the
                        // loop ends early or throws.
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            catch (Exception exception)
            {
                Console.WriteLine(" Encountered an error making route: {0}", exception.Message);
            }
        }

        private const string SourceArgumentName = "source";

        private const string DestinationArgumentName = "destination";

        private const string MinIndexArgumentName = "min index";

        private const string MaxIndexArgumentName = "max index";

        private const string ClientArgumentName = "client";

        private const string ReplaceArgumentName = "replace";

        private readonly Router router;
    }
}
