/*
 * Builds the UI model for a multi-format monitoring effect. The constructor creates a fixed set of
 * switches, selectable values and labels, plus three fixed-size arrays of switches, and registers
 * them all as children. Later, LoadInScope passes the same instances to an assigner scope, each
 * under a string name. Single controls are named after their properties, and array elements are
 * named by a prefix plus their zero-based index.
 */
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools
{
    public class MultiFormatMonitoringViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public MultiFormatMonitoringViewModel()
        {
            // Each control is created and stored in its property inside the argument list, so one
            // step both sets the property and registers the control as a child. LoadInScope later
            // reads these same instances.
            AddChildren(
                InvertLeft = new LedSwitchAssignerControlViewModel(),
                MonoState = new LedSwitchAssignerControlViewModel(),
				MonoFromLeft = new LedSwitchAssignerControlViewModel(),
				MonoFromRight = new LedSwitchAssignerControlViewModel(),
				MonoFromLeftAndRight = new LedSwitchAssignerControlViewModel(),
				MonoToLeft = new LedSwitchAssignerControlViewModel(),
			    MonoToRight = new LedSwitchAssignerControlViewModel(),
				MonoToLeftAndRight = new LedSwitchAssignerControlViewModel(),
				LeftRightReverse = new LedSwitchAssignerControlViewModel(),
				MainFolddown = new LedSwitchAssignerControlViewModel(),
				AlternateFolddown = new LedSwitchAssignerControlViewModel(),
				FolddownState = new LedSwitchAssignerControlViewModel(),
				BassManagementState = new LedSwitchAssignerControlViewModel(),
				BassManagementCrossoverFreq = new SelectableRealAssignerControlData(),
				BassManagementCrossoverFreqLabel = new LabelDisplayViewModel(),
				BassManagementLevel = new SelectableRealAssignerControlData(),
				BassManagementLevelLabel = new LabelDisplayViewModel(),
				BassManagementVisible = new LedSwitchAssignerControlViewModel(),
				Mute = new LedSwitchAssignerControlViewModel(),
				Solo = new LedSwitchAssignerControlViewModel());
			// Select runs the lambda once per index, which gives three separate switch instances;
			// the index itself is ignored. The array length decides how many indexed names
			// LoadInScope produces for this group.
			AddChildren(bassManagementLpOrder = Enumerable.Range(0, 3).Select(index => new LedSwitchAssignerControlViewModel()).ToArray());
			AddChildren(bassManagementHpOrder = Enumerable.Range(0, 3).Select(index => new LedSwitchAssignerControlViewModel()).ToArray());
			// Creates six mute-leg switches, which LoadInScope names MuteLeg.0 through MuteLeg.5.
			AddChildren(muteLeg = Enumerable.Range(0, 6).Select(index => new LedSwitchAssignerControlViewModel()).ToArray());

        }

        /// <summary>
        /// Returns a fixed rack type that does not depend on any state.
        /// </summary>
        public EffectsRackType EffectType => EffectsRackType.MultiFormatMonitoring;

        public LedSwitchAssignerControlViewModel InvertLeft { get; private set; }
        public LedSwitchAssignerControlViewModel MonoState { get; private set; }
		public LedSwitchAssignerControlViewModel MonoFromLeft { get; private set; }
		public LedSwitchAssignerControlViewModel MonoFromRight { get; private set; }
		public LedSwitchAssignerControlViewModel MonoFromLeftAndRight { get; private set; }
		public LedSwitchAssignerControlViewModel MonoToLeft { get; private set; }
		public LedSwitchAssignerControlViewModel MonoToRight { get; private set; }
		public LedSwitchAssignerControlViewModel MonoToLeftAndRight { get; private set; }
		public LedSwitchAssignerControlViewModel LeftRightReverse { get; private set; }
		public LedSwitchAssignerControlViewModel MainFolddown { get; private set; }
		public LedSwitchAssignerControlViewModel AlternateFolddown { get; private set; }
		public LedSwitchAssignerControlViewModel FolddownState { get; private set; }
		public LedSwitchAssignerControlViewModel BassManagementState { get; private set; }
		public LedSwitchAssignerControlViewModel BassManagementVisible { get; private set; }
		public SelectableRealAssignerControlData BassManagementCrossoverFreq { get; private set; }
		public LabelDisplayViewModel BassManagementCrossoverFreqLabel { get; private set; }
		public SelectableRealAssignerControlData BassManagementLevel { get; private set; }
		public LabelDisplayViewModel BassManagementLevelLabel { get; private set; }
		/// <summary>
		/// Returns the readonly backing array itself, so LoadInScope enumerates exactly the array
		/// the constructor filled.
		/// </summary>
		public LedSwitchAssignerControlViewModel[] BassManagementLpOrder => bassManagementLpOrder;
		public LedSwitchAssignerControlViewModel[] BassManagementHpOrder => bassManagementHpOrder;
		public LedSwitchAssignerControlViewModel Mute { get; private set; }
		public LedSwitchAssignerControlViewModel Solo { get; private set; }
		public LedSwitchAssignerControlViewModel[] MuteLeg => muteLeg;


        readonly LedSwitchAssignerControlViewModel[] bassManagementLpOrder;
        readonly LedSwitchAssignerControlViewModel[] bassManagementHpOrder;
        readonly LedSwitchAssignerControlViewModel[] muteLeg;


		public void LoadInScope( AssignerScope assignerScope )
		{
			// Each key is a separate control created in the constructor. Dictionary throws on a
			// duplicate or null key, so this call depends on the constructor having run and on
			// every property holding its own object.
			assignerScope.BuildAssignerControls( new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string>()
			{
				{ this.InvertLeft, "InvertLeft" },
				{ this.MonoState, "MonoState" },
				{ this.MonoFromLeft, "MonoFromLeft" },
				{ this.MonoFromRight, "MonoFromRight" },
				{ this.MonoFromLeftAndRight, "MonoFromLeftAndRight" },
				{ this.MonoToLeft, "MonoToLeft" },
				{ this.MonoToRight, "MonoToRight" },
				{ this.MonoToLeftAndRight, "MonoToLeftAndRight" },
				{ this.LeftRightReverse, "LeftRightReverse" },
				{ this.MainFolddown, "MainFolddown" },
				{ this.AlternateFolddown, "AlternateFolddown" },
				{ this.FolddownState, "FolddownState" },
				{ this.BassManagementState, "BassManagementState" },
				{ this.BassManagementCrossoverFreq, "BassManagementCrossoverFreq" },
				{ this.BassManagementCrossoverFreqLabel, "BassManagementCrossoverFreqLabel" },
				{ this.BassManagementLevel, "BassManagementLevel" },
				{ this.BassManagementLevelLabel, "BassManagementLevelLabel" },
				{ this.BassManagementVisible, "BassManagementVisible" },
				{ this.Mute, "Mute" },
				{ this.Solo, "Solo" },
			} );
			// Pairs each control with its position and names it with the prefix plus the
			// zero-based index. For example, the first low-pass order switch becomes
			// "BassManagementLpOrder.0" and the last mute leg becomes "MuteLeg.5". ToDictionary
			// throws if the same instance appears twice within one group.
			System.Action<System.Collections.Generic.IEnumerable<IBuildsAssignerControl>, string> buildIndexedControls = ( controls, prefix ) =>
				assignerScope.BuildAssignerControls( controls.Select( ( vm, i ) => new { vm, i } ).ToDictionary( entry => entry.vm, entry => prefix + entry.i.ToString() ) );
			buildIndexedControls( BassManagementLpOrder, "BassManagementLpOrder." );
			buildIndexedControls( BassManagementHpOrder, "BassManagementHpOrder." );
			buildIndexedControls( MuteLeg, "MuteLeg." );
		}
    }
}
