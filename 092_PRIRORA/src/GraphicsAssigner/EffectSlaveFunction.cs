/*
 * Collects effect function groups and pushes each new integer value this function receives to all
 * of them as their slot slave regular. ClearFile adds a group to a set guarded by a lock. Input
 * copies that set under the same lock and then calls SetSlotSlaveRegular on each group outside it.
 * Nothing in this class removes a group, so a registered group receives every later value.
 */
using System.Linq;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;


namespace GraphicsAssigner
{
    internal class EffectSlaveFunction : AssignerFunction
    {
        // Locking upon access to protect against concurrent modification.
        readonly HashSet<EffectFunctionGroup> _funcGroupsToLoad = new HashSet<EffectFunctionGroup>();

        /// <summary>
        /// Starts with the value -1 and displays it in hex with an amber LED.
        /// </summary>
        public EffectSlaveFunction(
            string caption,
            AssignerRegularity regularity,
            int regular,
            int index)
            : base(caption, regularity, regular, index,
                DisplayAs.InterLabel, new IntValueEventArgs(-1),
                InputValidity.InvalidAlwaysWrite,
                OutputValidity.InvalidAlwaysWrite,
                DisplayUnits.Hex,
                LedColourType.Amber,
                true)
        {
        }

        /// <summary>
        /// This only registers the group for later values; registering the same group twice leaves
        /// one entry, because the set ignores duplicates.
        /// </summary>
        internal void ClearFile(EffectFunctionGroup funcGroup)
        {
            lock (_funcGroupsToLoad)
            {
                _funcGroupsToLoad.Add(funcGroup);
            }
        }

        protected override void Input(ValueEventArgs eventArgs)
        {
            IntValueEventArgs newDbIndexEvent = eventArgs as IntValueEventArgs;
            // Inputs of any other event type are ignored.
            if (newDbIndexEvent != null)
            {
                List<EffectFunctionGroup> funcGroups;
                lock (_funcGroupsToLoad)
                {
                    // Working on a copy lets the loop run without holding the lock, so a ClearFile
                    // during the loop only affects the next input.
                    funcGroups = _funcGroupsToLoad.ToList();
                }

                foreach (EffectFunctionGroup effectFunctionGroup in funcGroups)
                {
                    effectFunctionGroup.SetSlotSlaveRegular(newDbIndexEvent.IntValue);
                }
            }
        }
    }
}
