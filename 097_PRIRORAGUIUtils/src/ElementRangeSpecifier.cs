/*
 * Holds a range as a zero-based start index and a length, with StartNumber giving a one-based view
 * of the same start.
 */
namespace PRIRORA.GUIUtils
{
    public struct ElementRangeSpecifier
    {
        private int m_startIndex;
        public int StartIndex 
        { 
            get
            {
                return m_startIndex;
            }
            set
            {
                m_startIndex = value;
            }

        }
        /// <summary>
        /// This writes through to the index, so setting StartNumber to 5 stores StartIndex 4. A
        /// default struct reads StartIndex 0, StartNumber 1 and Length 0.
        /// </summary>
        public int StartNumber 
        { 
            get
            {
                return m_startIndex+1;
            }
            set
            {
                m_startIndex = value-1;
            }
        }
        private int m_Length;
        public int Length
        {
            get
            {
                return m_Length;
            }
            set
            {
                m_Length = value;
            }
        }
    }
}
