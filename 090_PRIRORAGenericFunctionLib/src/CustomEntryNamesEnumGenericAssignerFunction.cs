/*
 * An enum assigner function that carries an optional display name for each enum entry into its
 * prepare data. The names are stored on construction or through SetCustomEntryNames.
 * CollatePrepareData then copies them into a CustomEntryNamesEnumPrepareEventArgs before the base
 * collates the rest.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// CustomEntryNamesEnumGenericAssignerFunction
    /// 
    /// An enum generic assigner function where each entry can be named individually.
    /// </summary>
    public class CustomEntryNamesEnumGenericAssignerFunction<TEnum> : EnumGenericAssignerFunction<TEnum> where TEnum : struct
    {
        public CustomEntryNamesEnumGenericAssignerFunction(FunctionId functionId, string[] legends, EnumGenericFunction<TEnum> genFunc, DisplayAs displayAs = DisplayAs.BargraphOrEnum, Dictionary<TEnum, string> customEntryNames = null) :
            base(functionId, legends, genFunc, displayAs)
        {
            this.customEntryNames = customEntryNames;
        }

        public CustomEntryNamesEnumGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, EnumGenericFunction<TEnum> genFunc, DisplayAs displayAs = DisplayAs.BargraphOrEnum, Dictionary<TEnum, string> customEntryNames = null) :
            this(new FunctionId(name, regularity, regular, index), legends, genFunc, displayAs, customEntryNames)
        {
        }

        /// <summary>
        /// May be null when no names are given, and it is passed on to the prepare data as it is.
        /// </summary>
        private Dictionary<TEnum, string> customEntryNames;

        public void SetCustomEntryNames(Dictionary<TEnum, string> customEntryNames)
        {
            this.customEntryNames = customEntryNames;
            // Preparation is run again so the new names reach the prepare data straight away
            // instead of waiting for the next prepare.
            PrepareAgain();
        }

        protected override void CollatePrepareData()
        {
            // The prepare data is created only on first use, and later calls update that same
            // object in place.
            if (PrepareData == null)
            {
                PrepareData = new CustomEntryNamesEnumPrepareEventArgs<TEnum>();
            }
            ((CustomEntryNamesEnumPrepareEventArgs<TEnum>)PrepareData).SetCustomEntryNames(customEntryNames);
            // The names are set before the base call, so the base collation works on prepare data
            // that already holds them.
            base.CollatePrepareData();
        }
    }
}
