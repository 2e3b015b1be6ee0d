/*
 * Mirrors the hidden flag of one Ember+ node as a switch function; the node is addressed by a base
 * port and a tree index path. UpdateHardware sends the current bool to EmberPlusServiceManager for
 * that port and path. Hidden-flag events from the manager come back through ServerValueReceived
 * and are applied only when they differ from the current value. The base value is
 * BoolValueEventArgs.False.
 */
using System;
using PRIRORA.EmberPlus;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace TempestEmberPlus
{
    /// <summary>
    /// Function that allows to set the node hidden attribute to true or false
    /// </summary>
    internal class ActivatorTreeRegistryStream : BoolGenericFunction
    {
        #region Construction
        public ActivatorTreeRegistryStream(ushort basePort, ushort[] treeIndex, string suffix)
            : base(RootId, false)
        {
            PriroraAssert.Assert(!String.IsNullOrEmpty(suffix), "Suffix is invalid");
            _basePort = basePort;
            // The array reference is kept, not copied. If the caller later changes its elements,
            // that changes which node is addressed both by the event registration's path and in
            // UpdateHardware.
            _treeIndex = treeIndex;
            SetFunctions(new SwitchGenericAssignerFunction("EmberPlusNodeHide." + suffix,
                    AssignerRegularity.PersistentRun, nodeLength: NodeLength, group: this),
                new NoGenericStorage(this),
                new NoGenericGrouping(this));
            EmberPlusServiceManager.Instance.RegisterForSeviceNodeHiddenEvent(basePort, treeIndex,
                ServerValueReceived);
        }
        #endregion

        #region Value Handling
        protected override void UpdateHardware()
        {
            EmberPlusServiceManager.Instance.UpdateServiceNodeHidden(_basePort, _treeIndex, CurrentBoolValue.BoolValue);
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
        private readonly ushort[] _treeIndex;

        private static readonly string[] NodeLength =
        {
            "EPNH",
            "EmberPlus Node Hide"
        };

        private static readonly BoolValueEventArgs RootId = BoolValueEventArgs.False;
        #endregion
    }
}
