namespace PRIRORA.UtilsLib.Ranges
{
    public static class RangeWrap
    {
        /// <summary>
        /// The value wrapped round into min..max: one past max gives min, one below min gives max (the graphics
        /// assigner, 092, steps through layers so). An empty range (max below min) gives min.
        /// </summary>
        public static int Wrap(int value, int min, int max)
        {
            int size = max - min + 1;
            if (size <= 0)
                return min;
            int offset = (value - min) % size;
            if (offset < 0)
                offset += size;
            return min + offset;
        }
    }
}
