/*
 * Holds one monitor output leg's trim, delay and calibrate-enable controls. All three are
 * registered as children and bound to assigner controls whose names start with a per-leg prefix.
 * Label and Enabled are plain local state for the view.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
	public class MonitorOutputLegSettingsViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		private readonly DisplayStringAndRealValueViewModel trim;
		private readonly DisplayStringAndRealValueViewModel delay;
		private readonly LedSwitchAssignerControlViewModel calibrateEnable;
		/// <summary>
		/// Local state only; it is never read from or sent to the assigner.
		/// </summary>
		private bool enabled;
		private readonly string labelPrefix;
		private string label;
		private readonly string ctrlPrefix;

		public MonitorOutputLegSettingsViewModel(string ctrlPrefix, string labelPrefix = "")
		{
			this.ctrlPrefix = ctrlPrefix;
			this.labelPrefix = labelPrefix;
			AddChildren(
				trim = new DisplayStringAndRealValueViewModel(),
				delay = new DisplayStringAndRealValueViewModel(),
				calibrateEnable = new LedSwitchAssignerControlViewModel()
				);
		}

		public DisplayStringAndRealValueViewModel Trim => trim;
		public DisplayStringAndRealValueViewModel Delay => delay;
		public LedSwitchAssignerControlViewModel CalibrateEnable => calibrateEnable;

		public bool Enabled
		{
			get => enabled;
			set
			{
				if (enabled != value)
				{
					enabled = value;
					OnPropertyChanged(nameof(Enabled));
				}
			}
		}

		/// <summary>
		/// Stays null until SetLabelSuffix is first called; notifications fire only when the text
		/// actually changes.
		/// </summary>
		public string Label
		{
			get => label;
			private set
			{
				if (label != value)
				{
					label = value;
					OnPropertyChanged(nameof(Label));
				}
			}
		}

		/// <summary>
		/// For example, a label prefix "Main " and suffix "L" give the label "Main L".
		/// </summary>
		public void SetLabelSuffix(string labelSuffix)
		{
			Label = labelPrefix + labelSuffix;
		}

		public void LoadInScope(AssignerScope assignerScope)
		{
			// Control names are the prefix plus a fixed suffix; with ctrlPrefix "Leg1.", trim
			// binds to "Leg1.Trim.Val" and "Leg1.Trim.Str".
			Trim.LoadInScope(assignerScope, ctrlPrefix + "Trim.Val", ctrlPrefix + "Trim.Str");
			Delay.LoadInScope(assignerScope, ctrlPrefix + "Delay.Val", ctrlPrefix + "Delay.Str");
			assignerScope.BuildAssignerControl(CalibrateEnable, ctrlPrefix + "CalibrateEnable");
		}

	}
}
