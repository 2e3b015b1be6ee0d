/*
 * Controls whether the Ember+ service on one base port runs, as a switch function. UpdateHardware
 * turns the current bool into a StartService or StopService call on EmberPlusServiceManager.
 * Running-state events from the manager for the same port come back through ServerValueReceived,
 * which applies them only when they differ from the current value.
 */
using System;
using PRIRORA.EmberPlus;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace TempestEmberPlus
{
    /// <summary>
    /// Function that allows to disable/enable the service
    /// </summary>
    internal class BitmapManagerRegistryStream : BoolGenericFunction
    {
        #region Construction
        public BitmapManagerRegistryStream(ushort basePort, string suffix)
            : base(RootId, false)
        {
            // The assertion checks for a non-empty suffix, which completes the function name
            // "EmberPlusServiceEnabled." + suffix.
            PriroraAssert.Assert(!String.IsNullOrEmpty(suffix), "Suffix is invalid");
            _basePort = basePort;
            SetFunctions(new SwitchGenericAssignerFunction("EmberPlusServiceEnabled." + suffix,
                    AssignerRegularity.PersistentRun, nodeLength: NodeLength, group: this),
                new NoGenericStorage(this),
                new NoGenericGrouping(this));
            EmberPlusServiceManager.Instance.RegisterForSeviceRunningEvent(basePort,
                ServerValueReceived);
        }
        #endregion

        #region Value Handling
        protected override void UpdateHardware()
        {
            // True maps to StartService and false to StopService, so every update issues exactly
            // one of the two calls.
            if (CurrentBoolValue.BoolValue)
            {
                EmberPlusServiceManager.Instance.StartService(_basePort);
            }
            else
            {
                EmberPlusServiceManager.Instance.StopService(_basePort);
            }
        }

        private void ServerValueReceived(object sender, BoolValueEventArgs valueArgs)
        {
            if (!valueArgs.Equals(CurrentBoolValue))
            {
                SetValue(valueArgs);
            }
        }
        #endregion

        #region Private Fields

        private readonly ushort _basePort;

        private static readonly string[] NodeLength =
        {
            "EPSE",
            "EmberPlus Enable"
        };

        private static readonly BoolValueEventArgs RootId = BoolValueEventArgs.True;
        #endregion
    }
}
