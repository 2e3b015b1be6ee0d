/*
 * Holds the TSL UMD screen id as a permanent knob assigner function displayed as an integer,
 * limited to 0 to 65535, starting at 0 and kept through console storage. SetScreenId filters out
 * unchanged and out-of-range values before calling SetValue. The UpdateHardware override passes
 * the current id to TslUmdMessageHandler.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TslUmd.Functions
{
    internal class TslUmdScreenIdSettingFunction : IntRealGenericFunction
    {
        private const double MinValidScreenId = 0;
        private const double MaxValidScreenId = 65535;

        private static readonly string[] s_legends = { @"TUSI", "TslUmd Screen Id Setting" };

        private static readonly RealValueEventArgs s_initVal = new RealValueEventArgs(0d);

        public TslUmdScreenIdSettingFunction(string suffix) : base(s_initVal, MinValidScreenId, MaxValidScreenId)
        {
            SetFunctions(
                new KnobGenericAssignerFunction(
                    @"TslUmdScreenId." + suffix, AssignerRegularity.Permanent,
                    0, 0, DisplayAs.Integer, s_legends, this),
                new ConsoleStorageGenericStorage(this),
                new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
            TslUmdMessageHandler.SetScreenId(GetScreenId());
        }

        public int GetScreenId()
        {
            return CurrentIntValue;
        }

        /// <summary>
        /// Returns true only when the value was handed to SetValue. Example: with the current id at
        /// 3, SetScreenId(3) and SetScreenId(70000) both return false, while SetScreenId(4) returns
        /// true.
        /// </summary>
        public bool SetScreenId(int screenId)
        {
            if (screenId == CurrentIntValue) return false;
            if (!IsScreenIdValid(screenId)) return false;

            SetValue(new RealValueEventArgs(screenId));
            return true;
        }

        private static bool IsScreenIdValid(int screenId)
        {
            // The int is widened and compared with the double bounds inclusively, so 0 and 65535
            // pass while -1 and 65536 fail.
            return screenId >= MinValidScreenId && screenId <= MaxValidScreenId;
        }
    }
}
