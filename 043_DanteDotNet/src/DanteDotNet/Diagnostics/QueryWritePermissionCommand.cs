/*
 * Adds a "QueryWritePermission" console command that parses a capability name into DanteCapability
 * and sends it, with an optional device name, to the shared domain handler. The callback prints
 * whether the current user has read/write or read-only access. A missing or unparseable capability
 * prints the list of valid names instead.
 */
using System;
using DanteFacade;
using DanteFacade.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Domains;

namespace DanteDotNet.Diagnostics
{
    internal sealed class QueryWritePermissionCommand : Command
    {
        public QueryWritePermissionCommand()
        {
        }

        public override Cmd Cmd
        {
            get
            {
                return new Cmd("QueryWritePermission", "Query whether the current user has write permission for a capability on a device",
                    Execute, new Argument[]
                    {
                        new OptionalArgument("Capability", "The Dante capability"),
                        new OptionalArgument("DeviceName", "The name of the device to query")
                    });
            }
        }

        private void Execute(UserArgumentValues values)
        {
            // Enum.TryParse here is case-sensitive and also accepts numeric text, so "5" parses
            // even if no capability has that value, while a name in the wrong case falls through
            // to the list.
            if (!values.GetValueForArgument("Capability", out string capabilityValue) || !System.Enum.TryParse(capabilityValue, out DanteCapability capability))
            {
                ListCapabilities();
                return;
            }

            // The returned flag is ignored, so the device name is optional and the request goes
            // out with whatever value the out parameter received.
            values.GetValueForArgument("DeviceName", out string deviceName);
            var request = new QueryWritePermissionRequest(capability, deviceName)
            {
                Callback = OnQueryCompleted
            };

            PRIRORA.DanteDotNet.DanteAPI.DomainHandler.QueryWritePermissions(request);
        }

        private void ListCapabilities()
        {
            Console.WriteLine("Dante capabilities are:");
            foreach (var capabiltity in System.Enum.GetNames(typeof(DanteCapability)))
            {
                Console.WriteLine(capabiltity);
            }
        }

        private void OnQueryCompleted(QueryWritePermissionRequest request)
        {
            if (request.WasSuccessful)
            {
                var permsType = request.HasWritePermission ? "read/write" : "read only";
                var deviceId = string.IsNullOrEmpty(request.DeviceName) ? "on a device" : $"on device {request.DeviceName}";
                Console.WriteLine($"User has {permsType} permission for capability {request.Capability} {deviceId}");
            }
            else
            {
                Console.WriteLine($"Failed to query write permissions with {request.ResultString}");
            }
        }
    }
}
