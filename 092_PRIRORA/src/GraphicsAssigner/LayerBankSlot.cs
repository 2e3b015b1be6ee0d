/*
 * Drives one bank slot of a layer selection block through four assigner functions that share the
 * same regular and index: a colour LED, a name display, a Call button and an assign-swap button.
 * The constructor wires the two buttons to the owning LayerSelectionBlock and then blanks the
 * slot. The block later fills the slot with InsertEditor, blanks it again with CopyOptions, and
 * uses DisposeSymbol and UpdateReference to change only the Call LED or the name bitmap.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace GraphicsAssigner
{
    internal class LayerBankSlot
    {
        public LayerBankSlot(LayerSelectionBlock layerSelectionBlock, int regular, int index)
        {
            this.selectionBlock = layerSelectionBlock;
            this.bankIndex = index;
            // Each function is addressed by (AllRegular, regular, index), so the index passed in
            // is both the slot's address and the bank number reported back to the block.
            this.colourFunction = new ReadonlyLedAssignerFunction("BankColor", AssignerRegularity.AllRegular, regular, index, LedStatus.Off, null, LedColourType.None);
            this.nameFunction = new StringDisplayAssignerFunction("BankName", AssignerRegularity.AllRegular, regular, index, null, null);
            this.callFunction = new PressReleaseFunction("BankCall", AssignerRegularity.AllRegular, regular, index);
            this.callFunction.AddLegend("Call");
            // Delegate.Combine appends this handler to any handler already on OnPressed, whereas
            // the assign-swap handlers below replace whatever was there.
            this.callFunction.OnPressed = (Action)Delegate.Combine(this.callFunction.OnPressed, new Action(this.OnCallPressed));
            this.assignSwapFunction = new PressReleaseFunction("AssignSwapBank", AssignerRegularity.AllRegular, regular, index);
            this.assignSwapFunction.OnPressed = new Action(this.OnAssignSwapPressed);
            this.assignSwapFunction.OnReleased = new Action(this.OnAssignSwapReleased);
            // Called last so that every slot starts blank, with its Call button taking no input,
            // until InsertEditor gives it a bank.
            this.CopyOptions();
        }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("BankSelectionBlock");

        /// <summary>
        /// These event args are static, so every slot sends the same shared objects instead of
        /// allocating a new one on each change.
        /// </summary>
        private static readonly InverseTileBitmapDisplayValueEventArgs invertedBitmap = new InverseTileBitmapDisplayValueEventArgs(true);

        private static readonly InverseTileBitmapDisplayValueEventArgs normalBitmap = new InverseTileBitmapDisplayValueEventArgs(false);

        private static readonly LedValueEventArgs swapAssignedLed = LedValueEventArgs.Create(LedStatus.FlashingOn, LedColourType.Blue, LedColourType.None);

        private static readonly LedValueEventArgs offLed = LedValueEventArgs.Off;

        /// <summary>
        /// Sends a bitmap only when the requested state differs from the stored one. Because
        /// inverted starts false, a first call with false sends nothing.
        /// </summary>
        internal void UpdateReference(bool inverted)
        {
            LayerBankSlot.trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "InvertCallDisplayBitmap set state: {0} member state:{1}", new object[] { inverted, this.inverted });
            if (this.inverted != inverted)
            {
                this.inverted = inverted;
                this.nameFunction.SendToDisplays(this.inverted ? invertedBitmap : normalBitmap);
            }
        }

        /// <summary>
        /// Blanks the slot: colour LED off, Call output and input both off, empty name, and the
        /// assign-swap function invalid. InsertEditor is the exact reverse, so a change to one
        /// usually needs the matching change to the other.
        /// </summary>
        public void CopyOptions()
        {
            LayerBankSlot.trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Bank selection block {0} disabled", new object[] { this.bankIndex });
            this.colourFunction.SetOutputValidity(OutputValidity.OutputOff, true);
            this.colourFunction.SendToDisplays(offLed);
            this.callFunction.SetOutputValidity(OutputValidity.OutputOff, true);
            this.callFunction.SetInputValidity(InputValidity.InputOff, true);
            this.nameFunction.SendToDisplays(new TextValueEventArgs(string.Empty));
            this.assignSwapFunction.SetValidity(false);
        }

        /// <summary>
        /// Enables the slot with a steady LED in the given colour and the given name. Assign-swap
        /// stays invalid when the slot already holds the swap bank, so a bank cannot be assigned as
        /// swap onto itself.
        /// </summary>
        public void InsertEditor(LedColourType colour, string name, bool isSwapBank)
        {
            LayerBankSlot.trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Bank selection block {0} enabled", new object[] { this.bankIndex });
            this.colourFunction.SetOutputValidity(OutputValidity.OutputOn, true);
            this.colourFunction.SendToDisplays(LedValueEventArgs.Create(LedStatus.On, colour, LedColourType.None));
            this.callFunction.SetOutputValidity(OutputValidity.OutputOn, true);
            this.callFunction.SetInputValidity(InputValidity.InputOn, true);
            this.nameFunction.SendToDisplays(new TextValueEventArgs(name));
            this.assignSwapFunction.SetValidity(!isSwapBank);
        }

        /// <summary>
        /// Only switches the Call LED on or off to show selection. It changes no validity, so it
        /// does not enable a blank slot.
        /// </summary>
        public void DisposeSymbol(bool selected)
        {
            LayerBankSlot.trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Bank call {0} selected set to {1}", new object[] { this.bankIndex, selected });
            this.callFunction.SendToDisplays(selected ? LedValueEventArgs.On : LedValueEventArgs.Off);
        }

        private void OnCallPressed()
        {
            LayerBankSlot.trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Bank call {0} pressed", new object[] { this.bankIndex });
            this.selectionBlock.AddIcon(this.bankIndex);
        }

        private void OnAssignSwapPressed()
        {
            LayerBankSlot.trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Bank call {0} assigned to swap bank", new object[] { this.bankIndex });
            // The block is told first, and then the assign-swap LED flashes blue to confirm the
            // assignment while the button is held.
            this.selectionBlock.ChangeAssistant(this.bankIndex);
            this.assignSwapFunction.SendToDisplays(swapAssignedLed);
        }

        private void OnAssignSwapReleased()
        {
            // The release is forwarded without the bank index, so the block must remember which
            // slot was pressed.
            this.selectionBlock.AssignSwapBankReleased();
        }

        /// <summary>
        /// Last bitmap state sent to the name display, compared against in UpdateReference to avoid
        /// repeat sends.
        /// </summary>
        private bool inverted;

        private readonly ReadonlyLedAssignerFunction colourFunction;

        private readonly StringDisplayAssignerFunction nameFunction;

        private readonly PressReleaseFunction callFunction;

        private readonly PressReleaseFunction assignSwapFunction;

        private readonly LayerSelectionBlock selectionBlock;

        private readonly int bankIndex;
    }
}
