using System.Windows.Input;
using AttachedCommandBehavior;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// Shortcut buttons that put the panner's left/right control hard left, centre or hard right.
    /// </summary>
    public class PanShortcutsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly SelectableRealAssignerControlData leftRight;

        public PanShortcutsViewModel(SelectableRealAssignerControlData leftRight)
        {
            this.leftRight = leftRight;
            PanLeftCommand = new SimpleCommand { ExecuteDelegate = _ => SetPan(Value.Minimum) };
            PanCentreCommand = new SimpleCommand { ExecuteDelegate = _ => SetPan((Value.Minimum + Value.Maximum) / 2) };
            PanRightCommand = new SimpleCommand { ExecuteDelegate = _ => SetPan(Value.Maximum) };
        }

        public ICommand PanLeftCommand { get; }
        public ICommand PanCentreCommand { get; }
        public ICommand PanRightCommand { get; }

        private RealValueViewModel Value => leftRight.RealValueViewModel.Value;

        private void SetPan(double value)
        {
            leftRight.RealValueViewModel.RequestSetInServer(value);
        }

        /// <summary>The shortcuts act through the left/right control, which the panner builds.</summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
        }
    }
}
