/*
 * Process-wide busy flag, 0 when idle, set and cleared with Interlocked.
 */
namespace AudioEngine
{
    internal class UpdateInProgressFlag
    {
        public static int captionSet;
    }
}
