/*
 * Exposes the Ember+ service port for one base port as an integer knob. Changes made through the
 * knob are pushed to EmberPlusServiceManager in UpdateHardware. Port values reported back by the
 * manager arrive through ServerValueReceived, which applies only values that differ from the
 * current one.
 */
using System;
using PRIRORA.EmberPlus;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace TempestEmberPlus
{
    /// <summary>
    /// Function that allows to set the port of the service
    /// </summary>
    internal class ActionTokenRegistryStream : IntRealGenericFunction
    {
        /// <summary>
        /// No check is made on suffix here; a null suffix concatenates as empty, giving the name
        /// "EmberPlusServicePort.".
        /// </summary>
        public ActionTokenRegistryStream(ushort basePort, string suffix) : base(rootId, 1, ushort.MaxValue)
        {
            _basePort = basePort;
            SetFunctions(new KnobGenericAssignerFunction("EmberPlusServicePort." + suffix,
                    AssignerRegularity.PersistentRun, displayType: DisplayAs.Text, nodeLength: nodeLength,
                    stepsize: 1, group: this),
                new NoGenericStorage(this),
                new NoGenericGrouping(this));
            EmberPlusServiceManager.Instance.RegisterForSevicePortEvent(basePort, ServerValueReceived);
        }

        #region Value Handling
        protected override void UpdateHardware()
        {
            EmberPlusServiceManager.Instance.UpdateServicePort(_basePort, CurrentIntValue);
        }

        private void ServerValueReceived(object sender, RealValueEventArgs valueArgs)
        {
            // Equal values are dropped, so a report that echoes the current port leads to no
            // SetValue call.
            if (!valueArgs.Equals(CurrentRealValue))
            {
                SetValue(valueArgs);
            }
        }
        #endregion

        #region Private Fields
        private readonly ushort _basePort;
        private static readonly string[] nodeLength = { "EPSP", "EmberPlus Port" };
        private static readonly RealValueEventArgs rootId = new RealValueEventArgs(9096);
        #endregion
    }
}
