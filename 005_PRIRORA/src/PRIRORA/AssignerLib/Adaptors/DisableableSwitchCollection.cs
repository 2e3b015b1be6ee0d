/*
 * Wraps each of several switch functions as a DisableableSwitch and enables only a leading count
 * of them, the count arriving as an integer display value on a control. At construction every
 * wrapper is disabled, as if a count of zero had arrived. Each later integer value re-applies the
 * rule across all wrappers.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    ///     A number of DisableableSwitch.
    /// </summary>
    public class DisableableSwitchCollection
    {
        private readonly DisableableSwitch[] disableableAdapters;

        public DisableableSwitchCollection(IEnumerable<NetworkFunctionId> switchFunctionIds,
                                           EventAssignerControl numEnabledCtrl = null,
                                           NetworkFunctionId numEnabledFnId = null,
                                           string wrappedSwitchFnNameSuffix = ".Disableable")
        {
            // The ids are enumerated once, and their order decides which wrappers are enabled
            // first.
            disableableAdapters = WrapSwitchFns(switchFunctionIds, wrappedSwitchFnNameSuffix);

            // Initialise the queue setting, as if the numEnabledCntrl had delivered its first event.
            SetNumEnabled(0);

            if (numEnabledCtrl == null)
            {
                // Without a given control an automatic one is made, so the handler below always
                // has a source.
                numEnabledCtrl = new AutoEventAssignerControl("Automatic",
                    AssignerRegularity.Dynamic, 0, 0);
            }

            numEnabledCtrl.DisplayChanged += NumEnabledDisplayChanged;

            // The control is assigned to a function only when that function's id is given.
            if (numEnabledFnId != null)
            {
                Assigner.TheAssigner.AssignById(numEnabledCtrl, numEnabledFnId, numEnabledFnId.Location);
            }
        }

        private DisableableSwitch[] WrapSwitchFns(IEnumerable<NetworkFunctionId> switchFunctionIds,
            string wrappedSwitchFnNameSuffix)
        {
            return switchFunctionIds.Select(switchFunctionId => WrapSwitchFn(switchFunctionId, wrappedSwitchFnNameSuffix)).ToArray();
        }

        private DisableableSwitch WrapSwitchFn(NetworkFunctionId switchFunctionId, string wrappedSwitchFnNameSuffix)
        {
            // A switch named X becomes X.Disableable with the default suffix.
            return new DisableableSwitch(switchFunctionId, switchFunctionId.Name + wrappedSwitchFnNameSuffix, switchFunctionId.Location);
        }

        private void NumEnabledDisplayChanged(object sender, ValueEventArgs valueEventArgs)
        {
            // Values that are not integers are ignored, and the current enable states are kept.
            if (valueEventArgs is IntValueEventArgs eventArgs)
            {
                int numEnabled = eventArgs.IntValue;
                SetNumEnabled(numEnabled);
            }
        }

        /// <summary>
        /// Wrappers at an index below numEnabled are enabled and the rest are disabled. With four
        /// wrappers and a count of 2, indices 0 and 1 are enabled and 2 and 3 are disabled. A count
        /// of zero or less disables all of them, and a count of four or more enables all.
        /// </summary>
        private void SetNumEnabled(int numEnabled)
        {
            for (int i = 0; i < disableableAdapters.Length; i++)
            {
                disableableAdapters[i].SetAdaptorFunctionDisable(i >= numEnabled);
            }
        }
    }
}
