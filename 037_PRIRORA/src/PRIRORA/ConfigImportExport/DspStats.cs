/*
 * Holds two DSP counts, free and used, and compares them by value, so two instances are equal and
 * hash alike when both counts match.
 */
namespace PRIRORA.ConfigImportExport
{
    using System;
    using System.Xml.Serialization;
    using TempestUtils;

    public class DspStats
    {
        public int FreeDspCount;
        public int UsedDspCount;

        public DspStats() { }
        
        #region Equality Members

        /// <summary>
        /// Two DspStats are equal if both have the same amount of Used and Free Dsps
        /// </summary>
        public override bool Equals(object obj)
        {
            if (Object.ReferenceEquals(obj, null)) { return false; }
            if (Object.ReferenceEquals(this, obj)) { return true; }
            // The type check is exact: an instance of a derived type never equals a plain
            // DspStats.
            if (obj.GetType() != GetType()) { return false; }
            return Equals((DspStats)obj);
        }

        public bool Equals(DspStats other)
        {
            return FreeDspCount.Equals(other.FreeDspCount)
                && UsedDspCount.Equals(other.UsedDspCount);
        }

        public override int GetHashCode()
        {
            // Mixes both counts into the hash; for example, Free 3 and Used 5 give 3 ^ 397 ^ 5 =
            // 395.
            return FreeDspCount ^ 397 ^ UsedDspCount;
        }

        public override string ToString()
        {
            return string.Format(string.Format("Free DSP count = {0} Used DSP count = {1}", FreeDspCount, UsedDspCount));
        }

        #endregion
    }
}
