using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteDotNet.Diagnostics.Routing
{
    /// <summary>
    /// Provides a base for classes that are able to return a command to add to the interpretive command set.
    /// </summary>
    public abstract class Command
    {
        /// <summary>
        /// Each subclass builds the interpreter command it contributes.
        /// </summary>
        public abstract Cmd Cmd { get; }

        /// <summary>
        /// Returns the device specified by the mandatory "device name" argument, if a device with that
        /// name is an open connection.  If not, outputs a relevant message and returns null.
        /// </summary>
        protected RoutingDevice GetExistingDeviceFromArg(UserArgumentValues args)
        {
            PriroraAssert.Assert(args != null, "args != null");

            string name;
            // The return value is ignored; if the argument is absent the name stays null and the
            // lookup below returns null without a message.
            args.GetValueForArgument(CommonDiagnostics.DeviceNameArgName, out name);
            return GetExistingDevice(name);
        }

        /// <summary>
        /// Returns an open connection to a RoutingDevice with a name that matches deviceName, if there is such
        /// an open connection.  If not, outputs a relevant message and returns null.
        /// </summary>
        protected RoutingDevice GetExistingDevice(string deviceName)
        {
            DeviceNameMatcher deviceNameMatcher = new DeviceNameMatcher();
            deviceNameMatcher.Name = deviceName;

            // A null or empty name returns null with no message printed.
            if (string.IsNullOrEmpty(deviceNameMatcher.Name))
            {
                return null;
            }

            // Matches on the provisional name, ignoring case; the first open device that matches
            // is returned.
            RoutingDevice exstingDevice = RoutingDevice.GetAllOpenRoutingDevices().FirstOrDefault(deviceNameMatcher.Match);

            if (exstingDevice == null)
            {
                Console.WriteLine("No existing connection to any device with name \"{0}\".", deviceNameMatcher.Name);
            }

            return exstingDevice;
        }

        private RoutingDevice OpenNewConnectionToDevice(string deviceName)
        {
            if (string.IsNullOrEmpty(deviceName))
            {
                return null;
            }

            RoutingDevice routingDevice = DanteAPI.Devices.OpenRemoteDevice(deviceName);
            if (routingDevice == null)
            {
                Console.WriteLine("Dante routing system failed to open new connection to \"{0}\".", deviceName);
                return null;
            }

            // TickCount differences stay correct across its wrap, so the 3000 ms limit holds even
            // near overflow.
            int startTime = Environment.TickCount;
            // Busy-waits, yielding the thread, until the device becomes Active or the timeout
            // passes.
            while (routingDevice.State != DanteFacade.Routing.DeviceState.Active)
            {
                if (Environment.TickCount - startTime > 3000)
                {
                    // On timeout the opened device is returned as null, but it is not disposed
                    // here.
                    Console.WriteLine("Timed-out waiting for \"{0}\" to resolve and become active.", deviceName);
                    return null;
                }

                System.Threading.Thread.Yield();
            }

            // When adding a new RoutingDevice object the sample app tried to
            // get the channel names too early and it got blank values.
            WaitForDeviceToSettle();

            Console.WriteLine("Opened new connection to \"{0}\".", deviceName);

            return routingDevice;
        }

        /// <summary>
        /// Spins for about one second, yielding each pass, so a device's data is filled in before
        /// it is used.
        /// </summary>
        private static void WaitForDeviceToSettle()
        {
            int startTime = Environment.TickCount;

            while (Environment.TickCount - startTime < 1000)
            {
                System.Threading.Thread.Yield();
            }
        }

        protected RoutingDevice GetOrOpenConnectionToDevice(string deviceName)
        {
            // An existing connection is preferred; a new one is opened only when no match is
            // found, which prints the not-found message first.
            return GetExistingDevice(deviceName) ?? OpenNewConnectionToDevice(deviceName);
        }

        private sealed class DeviceNameMatcher
        {
            public string Name;
            
            public bool Match(RoutingDevice device)
            {
                return device.Names.ProvisionalName.Equals(Name, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
