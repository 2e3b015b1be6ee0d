using System.Collections.Generic;
using Options;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib.Swap
{
    /// <summary>
    /// Provides the swap button functionality for a group of Assigner Functions owned by a layer selection block.
    /// </summary>
    public class SwapSelectionBlock
    {

        /// <summary>
        /// Method constructor
        /// </summary>
        /// <param name="layerSelectionBlock">The Layer Function group which owns the functionality.</param>
        /// <param name="bayNumber">The number of the bay this group is mapped to.</param>
        /// <param name="swapMetaData">The instance of the metadata used to populate the selection group.</param>
        public SwapSelectionBlock(LayerSelectionBlock layerSelectionBlock, int bayNumber, ref SwapMetaData swapMetaData)
        {
            lsb = layerSelectionBlock;

            // Every block is added to a static list and never removed, so the list keeps blocks
            // alive and grows with each one built.
            rootManager.Add(this);

            // The ref parameter is only read here and never reassigned.
            m_metaData = swapMetaData;

            string name = "CallSwapBank";
            // Both the SWAP and swap-all buttons start invalid. They become usable only after
            // SetSwapButtonState(true) with a swapped layer id stored.
            swap = new EventTriggerSwitchAssignerFunction(name, AssignerRegularity.Bay, bayNumber, 0, new[] { "SWAP" },
                ToggleSwap, null, null, LedStatus.On);

            var delFn = new PressReleaseFunction("CallSwapAllTiles", AssignerRegularity.Bay, bayNumber, 0);
            delFn.OnPressed = oneSwapToMainUpdate;
            del = delFn;

            SetSwapButtonState(false);
        }

        private readonly LayerSelectionBlock lsb;
        private readonly EventTriggerSwitchAssignerFunction swap;
        private readonly PressReleaseFunction del;
        private readonly SwapMetaData m_metaData;

        private static readonly List<SwapSelectionBlock> rootManager = new List<SwapSelectionBlock>();

        #region Plugin local functionality

        /// <summary>
        /// Toggles the swap state of this block.
        /// </summary>
        private void ToggleSwap()
        {
            SetSwapped(!InSwapMode);
        }


        /// <summary>
        /// Toggles this block and applies the resulting swap state to all swap blocks
        /// </summary>
        private void oneSwapToMainUpdate()
        {
            // This block toggles first, and then every registered block, itself included, is set
            // to its new state, so all bays end in the same swap state.
            ToggleSwap();
            foreach (SwapSelectionBlock coll in rootManager)
                coll.SetSwapped(InSwapMode);
        }


        /// <summary>
        /// Safely clear the host cache and button states
        /// </summary>
        public void ClearSwapButton()
        {
            m_metaData.SwappedLayerId = null;
            m_metaData.SwappedBankRegular = -1;
            // Only the swapped target is cleared here. IsSwapped keeps its value, so the LED may
            // still flash until that state changes.
            SetSwapButtonState(false);
        }


        /// <summary>
        /// Set the logic for the swap button depending on whether it is enabled or not
        /// </summary>
        /// <param name="isEnabled">The on off state of the swap button.</param>
        public void SetSwapButtonState(bool isEnabled)
        {
            if (isEnabled)
            {
                bool hasBankToSwitchTo = !string.IsNullOrEmpty(m_metaData.SwappedLayerId);
                swap.SetValidity(hasBankToSwitchTo);
                del.SetValidity(hasBankToSwitchTo);
            }
            else
            {
                swap.SetValidity(false);
                del.SetValidity(false);
            }

            UpdateAssignments();
        }


        /// <summary>
        /// Sets the LED state for the swap buttons from the current swap state
        /// </summary>
        private void UpdateAssignments()
        {
            // Both buttons flash while swapped and are off otherwise, whether or not they are
            // valid.
            swap.SendToDisplays(m_metaData.IsSwapped ? flash2Hz : _finallOff);
            del.SendToDisplays(m_metaData.IsSwapped ? flash2Hz : _finallOff);
        }


        /// <summary>
        /// An update request from user input activity
        /// </summary>
        /// <param name="newSwapConfig">Should the swap be in proxy mode or not</param>
        private void SetSwapped(bool newSwapConfig)
        {
            // Setting the current state again returns early, so no icon is re-added.
            if (newSwapConfig == m_metaData.IsSwapped)
            {
                return;
            }

            m_metaData.IsSwapped = newSwapConfig;
            UpdateAssignments();

            // Switches the layer to the bank for the new state. Nothing happens when that layer id
            // is empty, though the state and LEDs have already changed.
            string layer = m_metaData.IsSwapped ? m_metaData.SwappedLayerId : m_metaData.OriginalLayerId;
            int bank = m_metaData.IsSwapped ? m_metaData.SwappedBankRegular : m_metaData.OriginalBankRegular;
            if (!string.IsNullOrEmpty(layer))
                lsb.AddIcon(layer, bank);
        }

        #endregion

        #region Swap state

        /// <summary>
        /// Swap mode can be activated via user button input
        /// </summary>
        public bool InSwapMode
        {
            get { return m_metaData.IsSwapped; }
            // Unlike SetSwapped, this setter does not switch banks. It only records the state and
            // refreshes the LEDs.
            set
            {
                m_metaData.IsSwapped = value;
                UpdateAssignments();
            }
        }


        /// <summary>
        /// Refreshes the swap button LEDs.
        /// </summary>
        public void AssignSwapBankReleased()
        {
            UpdateAssignments();
        }


        public bool IsTheCurrentlySwappedBank(string layerId, int bankRegular)
        {
            // The match needs both the bank regular and the layer id to be equal. An ordinal
            // string comparison is used, so two nulls also match.
            if (m_metaData.SwappedBankRegular != bankRegular
                || m_metaData.SwappedLayerId != layerId)
                return false;
            return true;
        }


        public void StoreOriginalLayer(string layerId, int bankRegular)
        {
            m_metaData.OriginalLayerId = layerId;
            m_metaData.OriginalBankRegular = bankRegular;
            UpdateAssignments();
        }

        public void StoreSwappedLayer(string layerId, int bankRegular)
        {
            m_metaData.SwappedLayerId = layerId;
            m_metaData.SwappedBankRegular = bankRegular;
            UpdateAssignments();
        }


        public void AssignSwapBank(string cuedLayerId, int bankRegular)
        {
            StoreSwappedLayer(cuedLayerId, bankRegular);
            SetSwapButtonState(true);

            // A new swap target always starts un-swapped. IsSwapped is set directly, so no bank
            // change is made.
            m_metaData.IsSwapped = false;

            // Sent after the refresh in SetSwapButtonState, so the SWAP button's FlashC overrides
            // the off state just sent. The swap-all button stays off.
            swap.SendToDisplays(flashC);
        }

        private static readonly LedValueEventArgs flashC = LedValueEventArgs.Create(LedStatus.FlashC, LedColourType.Webserver, LedColourType.NoDisplay);
        private static readonly LedValueEventArgs flash2Hz = LedValueEventArgs.Create(LedStatus.FlashB, LedColourType.Webserver, LedColourType.NoDisplay);
        private static readonly LedValueEventArgs _finallOff = LedValueEventArgs.Off;

        #endregion

    } // CLASS SwapSelectionBlock
    public class SwapModeFunction : EnumGenericFunction<SwapMode>
    {
        public SwapModeFunction(string name, AssignerRegularity regularity, int regular, int index)
            : base(base_value, null, false)
        {
            SetFunctions(
                new EnumGenericAssignerFunction<SwapMode>(name, regularity, regular, index, new[] { "SwpM", "SwpMde", "Swap Mode" }, this, DisplayAs.SwapMode),
                new NoGenericStorage(this),
                new NoGenericGrouping(this)
            );
        }

        private static readonly EnumValueEventArgs<SwapMode> ref_one = new EnumValueEventArgs<SwapMode>(SwapMode.Move);
        private static readonly EnumValueEventArgs<SwapMode> ref_two
            = new EnumValueEventArgs<SwapMode>(SwapMode.ProxySwap);

        /// <summary>
        /// Broadcast-family systems default to ProxySwap; all others default to Move.
        /// </summary>
        private static readonly EnumValueEventArgs<SwapMode> base_value =
            Options.Options.IsBroadcastFamily ? ref_two : ref_one;

        /// <summary>
        /// Left empty, so this function drives no hardware of its own.
        /// </summary>
        protected override void UpdateHardware()
        {
        }
    }

} // namespace PRIRORA.GraphicsAssignerLib.Swap
