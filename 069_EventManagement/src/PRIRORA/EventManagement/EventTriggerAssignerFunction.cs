/*
 * An LED-style assigner function that does nothing with its input itself but passes every input
 * value to Triggered subscribers, labelled with legends built from its Regular number.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;

namespace PRIRORA.EventManagement
{
    public class EventTriggerAssignerFunction : AssignerFunction
    {
        public EventTriggerAssignerFunction(string name, AssignerRegularity regularity, int regular, int index)
            : base(name, regularity, regular, index, DisplayAs.LED, LedValueEventArgs.Off, InputValidity.Invalid, OutputValidity.Invalid, DisplayUnits.Generic, LedColourType.None, true)
        {
            ResetLegends();
        }

        public void ResetLegends()
        {
            // For Regular 3 the legends are "Evt3", "Event 3" and "Trigger Event 3".
            string[] temp = { "Evt" + Regular, "Event " + Regular, "Trigger Event " + Regular };
            ReplaceLegends(temp, true);
        }

        protected override void Input(ValueEventArgs e)
        {
            OnTriggered(e);
        }

        public event EventHandler Triggered;

        private void OnTriggered(ValueEventArgs e)
        {
            // With no subscribers the input is dropped; otherwise the original input args are
            // passed on unchanged.
            if (Triggered != null)
                Triggered(this, e);
        }

    }
}
