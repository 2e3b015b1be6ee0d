namespace PRIRORA.UIFramework
{
    /// <summary>
    /// A set of switches that are interlocked and mutually exclusive: setting one will unset
    /// the previously set one.
    /// </summary>
    public class IntercancellingSwitchCollection
    {
        // Using -1, which is an invalid index, for "no setting" value.
        private const int NoIndex = -1;
        private int m_index = NoIndex;

        public bool this[int index]
        {
            // Only one index can read true at a time; every index reads false after Reset or
            // before any is set.
            get { return m_index == index; }
            set
            {
                // Setting a value to false unsets the value and resets the set
                // to no index.
                if (!value)
                {
                    // Clearing an index that is not the current one leaves the current selection
                    // alone.
                    if (index == m_index)
                    {
                        // Clearing the selected switch leaves none selected.
                        m_index = NoIndex;
                    }
                    return;
                }

                // Setting a value to true sets the index, then sets all other values
                // to false by default.
                m_index = index;
            }
        }

        public void Reset()
        {
            m_index = NoIndex;
        }
    }
}
