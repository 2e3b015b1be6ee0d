/*
 * Represents one hibernation time setting, named by a prefix such as Partial or Full, with a time
 * value shown in ":mm:ss" form. Loading binds the value and its display text to names built from
 * that prefix.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class HibernationTimeViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public HibernationTimeViewModel(string timeName)
        {
            TimeName = timeName;
            AddChildren(
                Time = new(":mm:ss")
            );
        }

        public string TimeName { get; private set; }
        public DisplayStringAndRealValueViewModel Time { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // For the prefix "Full", the names are FullHibernationTime and
            // FullHibernationTimeText.
            var timeDisplayCtrlName = $"{TimeName}HibernationTime";
            Time.LoadInScope(assignerScope, timeDisplayCtrlName, $"{timeDisplayCtrlName}Text");
        }
    }
}
