using System;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Event arguments for events used with the EQGraphCalc and MultiEQGraphCalc classes.
    /// This allows a function number to be provided with the MultiEQGraphCalc class to indicate
    /// that just one function has changed so the others don't need to be recalculated.
    /// </summary>
    public class GraphUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// GetIndex returns this when the event applies to all functions.
        /// </summary>
        public const int InvalidIndex = -1;

        private int? index_;

        public GraphUpdateEventArgs(int? index = null)
        {
            index_ = index;
        }

        /// <summary>
        /// True when no function index was given, meaning every function should be recalculated.
        /// </summary>
        public bool IsGlobal => !index_.HasValue;

        public bool GetIndex(out int index)
        {
            if (!index_.HasValue)
            {
                index = InvalidIndex;
                return false;
            }

            index = index_.Value;
            return true;
        }
    }
}
