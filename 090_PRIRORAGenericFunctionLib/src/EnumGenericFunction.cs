using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// EnumGenericFunction
    /// 
    /// Generic Function for a Enum. There are methods to use for layout plugins to update their valid entries and to restrict
    /// entries to the valid entries when they are set.
    /// </summary>
    public abstract class EnumGenericFunction<TEnum> : GenericFunction where TEnum : struct
    {
        /// <summary>
        /// A null validEntries list turns restriction off, so any value is accepted.
        /// </summary>
        protected EnumGenericFunction(EnumValueEventArgs<TEnum> initValue, IEnumerable<TEnum> validEntries = null, bool excludeFromLinking = false) : base(initValue, excludeFromLinking)
        {
            if (validEntries != null)
            {
                validSnapModeOptions = validEntries.ToArray();
            }
        }

        /// <summary>
        /// ValidEntries
        /// 
        /// Gets the currently valid entries when checking for valid entries enabled.
        /// </summary>
        protected internal TEnum[] ValidEntries => validSnapModeOptions;
        private TEnum[] validSnapModeOptions;
        public EnumValueEventArgs<TEnum> CurrentEnumValue => (EnumValueEventArgs<TEnum>)CurrentValue;

        /// <summary>
        /// Unlisted values fall back to InitValue rather than being rejected; a non-enum value
        /// throws only while restriction is on.
        /// </summary>
        protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal)
        {
            if (validSnapModeOptions == null)
            {
                return requestedVal;
            }
            var requestedEnumVal = requestedVal as EnumValueEventArgs<TEnum>;
            if (requestedEnumVal == null)
            {
                throw new ArgumentException("requestedVal isn't an appropriate EnumValueEventArgs. Can't check if it needs to be restricted.");
            }
            if (validSnapModeOptions.Contains(requestedEnumVal.EnumValue))
            {
                return requestedVal;
            }
            else
            {
                return InitValue;
            }
        }

        /// <summary>
        /// UpdateValidEnumEntries
        /// 
        /// Updates what are the valid entries for the generic function - this can be used by layout plugins
        /// or programmes to update what is considered a valid entry if the list of possible values changes after
        /// the generic function is created. If there is a valid display value set then that is used to initialise
        /// the new value.
        /// </summary>
        public void UpdateValidEnumEntries(TEnum[] newValidEntries, TEnum? newDisplayValue = null)
        {
            // The new list takes effect before the value is set again, so the set below is checked
            // against it.
            validSnapModeOptions = newValidEntries;
            // Displays are prepared again, without redrawing, so they pick up the new entry list.
            GenericAssignerFunction.PrepareAgainNoDisplay();
            // Without a display value, the current value is applied again; if the new list drops
            // it, RestrictValue resets it to InitValue.
            this.SetValue(new EnumValueEventArgs<TEnum>(newDisplayValue ?? this.CurrentEnumValue.EnumValue), false, FunctionNewValueOrigin.Unknown);
        }
    }
}
