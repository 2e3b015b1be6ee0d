namespace PRIRORA.UtilsLib
{
    public static class FileSizeUtils
    {
        public static long FileLengthToDiskSize(this long fileLength)
        {
            const double InitialBpbSizeMultiplier = 1.05;

            // Adds 5% and truncates, e.g. 1000 becomes 1050 and 10 becomes 10.
            double targetDiskSize = fileLength * InitialBpbSizeMultiplier;

            return (long) (targetDiskSize);
        }
    }
}
