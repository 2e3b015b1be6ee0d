/*
 * Combines the partial and full hibernation time settings with a switch for hibernating screens on
 * timeout. Loading hands the scope to the container's scoped children, then binds the switch
 * explicitly.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class HibernationTimesViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public HibernationTimesViewModel()
        {
            // The properties are assigned inside AddChildren so each is registered as a child;
            // "Partial" and "Full" become the prefixes of the time control names.
            AddChildren(
                PartialHibernationTime = new HibernationTimeViewModel("Partial"),
                FullHibernationTime = new HibernationTimeViewModel("Full"),
                HibernateScreensOnTimeout = new LedSwitchAssignerControlViewModel()
            );
        }

        public HibernationTimeViewModel PartialHibernationTime { get; private set; }
        public HibernationTimeViewModel FullHibernationTime { get; private set; }
        public LedSwitchAssignerControlViewModel HibernateScreensOnTimeout { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope);

            // The switch gets a fixed control name instead of one built from a prefix, passed as a
            // dictionary with one entry.
            assignerScope.BuildAssignerControls(
                new()
                {
                    { HibernateScreensOnTimeout, "HibernateScreensOnTimeoutCtrl" }
                }
            );
        }
    }
}
