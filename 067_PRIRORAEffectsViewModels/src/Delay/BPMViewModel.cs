/*
 * Wraps one BPM value display, created without units in its input text, and passes the building
 * and destruction of its assigner control on to it.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Delay
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
	public class BPMViewModel : ViewModel, IBuildsAssignerControl
	{
		private ValueDisplayStringViewModel _BPM;

		public ValueDisplayStringViewModel BPM { get => _BPM; set => _BPM = value; }

		public BPMViewModel()
		{
			AddChildren(_BPM = new ValueDisplayStringViewModel { InputTextIncludesUnits = false });
		}

		public bool BuildAssignerControl(AssignerScope assignerScope, string controlName)
		{
			return this._BPM.BuildAssignerControl(assignerScope, controlName);
		}

		public bool DestroyAssignerControl()
		{
			// The null check makes destroy return false if BPM was set to null, rather than
			// calling into a missing child.
			return _BPM is object && this._BPM.DestroyAssignerControl();
		}
	}
}
