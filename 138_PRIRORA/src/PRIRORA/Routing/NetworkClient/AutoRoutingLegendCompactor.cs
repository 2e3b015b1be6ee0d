using System.Text.RegularExpressions;

namespace PRIRORA.Routing.NetworkClient
{
    /// <summary>
    /// Shortens a routing subject name so that it fits on a legend.
    /// </summary>
    /// <remarks>
    /// Only the first occurrence of "Insert" is abbreviated.
    /// </remarks>
    public class AutoRoutingLegendCompactor
    {
        private string legend;

        /// <summary>
        /// Creates a compacted legend.
        /// </summary>
        /// <param name="input">
        /// Legend text to compact.
        /// </param>
        public AutoRoutingLegendCompactor(string input)
        {
            this.Compact(input);
        }
        #region Main

        /// <summary>
        /// Replaces the first "Insert" in the input with "Ins".
        /// </summary>
        /// <param name="input">
        /// Legend text to compact.
        /// </param>
        private void Compact(string input)
        {
            // The pattern is a literal, case-sensitive match, so "insert" or "INSERT" are left
            // unchanged; "Insert Main" becomes "Ins Main".
            var regex = new Regex("Insert");
           
            // Regex.IsMatch throws on a null input, so the constructor requires a non-null name.
            if (regex.IsMatch(input))
            {
                // Abbreviate the first occurrence only.
                this.legend = regex.Replace(input, "Ins", 1);
            }
            else
            {
                // Input without "Insert" is kept as is, so ToString never returns a longer text
                // than was given.
                this.legend = input;
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Returns the compacted legend.
        /// </summary>
        /// <returns>
        /// The compacted legend text.
        /// </returns>
        public override string ToString()
        {
            return this.legend;
        }
        #endregion
    }
}
