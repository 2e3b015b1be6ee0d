/*
 * Exposes one aggregate loading bar as a child view model and turns its control position into a
 * taskbar progress state. The constructor adds the bar as a child and subscribes
 * UpdateTaskbarState to the bar's position changes. It then calls the method once, so TaskbarState
 * starts in step with the bar. Load loads the scoped children inside a local assigner scope and
 * binds the bar to the control named AggregateLoadingBar.
 */
using System.Collections.Generic;
using System.Windows.Shell;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.UIFramework;

namespace PRIRORA.AppManager.Data
{
    public class AppAggregateLoadingViewModel : ContainerViewModel
    {
        TaskbarItemProgressState taskbarState;
        readonly RealAssignerControlViewModel aggregateLoading;

        public AppAggregateLoadingViewModel()
        {
            AddChildren(
                aggregateLoading = new RealAssignerControlViewModel()
            );

            AggregateLoading.Value.ControlPositionChanged += UpdateTaskbarState;
            // Runs once directly so that the initial position sets TaskbarState before any change
            // event fires.
            UpdateTaskbarState(this, System.EventArgs.Empty);
        }

        #region ViewModel Properties

        public RealAssignerControlViewModel AggregateLoading
        {
            get { return aggregateLoading; }
        }

        public TaskbarItemProgressState TaskbarState
        {
            get => taskbarState;
            set
            {
                // Unchanged values return early, so repeated positions in the same band raise no
                // PropertyChanged.
                if (taskbarState == value)
                    return;

                taskbarState = value;
                OnPropertyChanged(nameof(TaskbarState));
            }
        }

        #endregion

        public void UpdateTaskbarState(object sender, System.EventArgs e)
        {
            var position = AggregateLoading.Value.ControlPosition;
            // Positions 0 and 10 both give None, and anything else gives Normal; for example,
            // position 5 shows Normal progress.
            if (position == 0)
            {
                TaskbarState = TaskbarItemProgressState.None;
            }
            else if (position == 10)
            {
                TaskbarState = TaskbarItemProgressState.None;
            }
            else
            {
                TaskbarState = TaskbarItemProgressState.Normal;
            }
        }

        public override void Load()
        {
            base.Load();

            using (var scope = new AssignerScope { Regularity = NetworkTypes.AssignerRegularity.Local, Regular = 0, Index = 0 })
            {
                LoadAllScopedChildren(scope);
                // Binding comes after the children are loaded and inside the same scope, which is
                // disposed when the using block ends.
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { AggregateLoading, @"AggregateLoadingBar" }
                });
            }
        }
    }
}
