/*
 * An axis entry that also carries a settable Grouping and Key alongside its title.
 */
namespace PRIRORA.DisplayUtils.DataProjection
{
    public class GroupedAxisEntry : AxisEntry
    {
        public GroupedAxisEntry(object title)
            : base(title)
        {
        }

        public object Grouping { get; set; }

        public object Key { get; set; }
    }
}
