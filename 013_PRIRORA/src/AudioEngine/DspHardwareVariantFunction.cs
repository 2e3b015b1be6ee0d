/*
 * Assigner function that shows a DSP hardware variant as an enum, named by adding "DspHwVariant"
 * to the given display name, with enum value 0 as its default and an input handler that does
 * nothing.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace AudioEngine
{
    class DspHardwareVariantFunction : AssignerFunction
    {
        public DspHardwareVariantFunction(string displayName) :
            base(displayName + "DspHwVariant", AssignerRegularity.Input, 0, 0, DisplayAs.Enum, defaultValue, InputValidity.Never, OutputValidity.WhenChanged, DisplayUnits.None, LedColourType.Default, true)
        {
        }

        private static readonly EnumValueEventArgs<DspHardwareVariant> defaultValue = new EnumValueEventArgs<DspHardwareVariant>(0);

        /// <summary>
        /// Empty override, so values written into this function are not acted on here.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        { }
    }
}
