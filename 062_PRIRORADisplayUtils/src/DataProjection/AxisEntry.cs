/*
 * Wraps any title object as one label on a DataMatrix axis. Its text is whatever the title's
 * ToString returns.
 */
namespace PRIRORA.DisplayUtils.DataProjection
{
    public class AxisEntry
    {
        private readonly object _Title;

        public AxisEntry(object title)
        {
            _Title = title;
        }

        public object Title
        {
            get { return _Title; }
        }

        public override string ToString()
        {
            return Title.ToString();
        }
    }
}
