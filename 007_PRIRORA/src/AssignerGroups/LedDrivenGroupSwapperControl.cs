/*
 * Mirrors one LED's on/off state into group swaps. Prepare stores the latest validity, and Display
 * reads LED values only while that validity is ValueValid. SetLedState acts only when the state
 * changes: turning on swaps this control's own FunctionGroupSwapper in, and turning off asks the
 * owning LedDrivenGroupSwapper to handle the switch-off. An invalid output seen by Prepare forces
 * the state to off.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace AssignerGroups
{
	#region LedDrivenGroupSwapperControl class

	internal class LedDrivenGroupSwapperControl : AssignerControl
	{
		#region Constructors

		public LedDrivenGroupSwapperControl(string functionName,
						AssignerRegularity regularity, int regular, int index, PRIRORA.AssignerGroups.LedDrivenGroupSwapper swapper)
		: base(functionName, regularity, regular, index)
		{
			_groupSwapper = new PRIRORA.AssignerGroups.FunctionGroupSwapper();
			_swapper = swapper;
		}
		#endregion

		#region Private fields

		/// <summary>
		/// Null until the first state is set, so that first state always counts as a change.
		/// </summary>
		private bool? _ledState;
		private readonly PRIRORA.AssignerGroups.FunctionGroupSwapper _groupSwapper;

		private readonly PRIRORA.AssignerGroups.LedDrivenGroupSwapper _swapper;

		private PrepareEventArgs _prepareArgs;

		#endregion

		#region Public properties

		public bool DeployMemory
		{
			// Reads false while no state has been set.
			get => _ledState.GetValueOrDefault();
		}

		public PRIRORA.AssignerGroups.FunctionGroupSwapper FunctionGroupSwapper
		{
			get => _groupSwapper;
		}

		#endregion

		#region Private methods

		private void SetLedState(bool newLedState)
		{
			// Because null counts as a change, a first report of off still notifies the owning
			// swapper.
			if (!_ledState.HasValue || _ledState.Value != newLedState)
			{
				_ledState = newLedState;
				if (newLedState)
				{
					_groupSwapper.Swap();
				}
				else
				{
					NotifyLedSwitchedOff();
				}
			}
		}

		private void NotifyLedSwitchedOff()
		{
			_swapper.HandleLedSwitchOff();
		}

		#endregion

		#region Protected methods
		//////////////////////////////////////////////////////////////
		// Inputs
		//////////////////////////////////////////////////////////////
		public override void Display(ValueEventArgs e)
		{
			PrepareEventArgs prepareArgs = _prepareArgs;
			if ((prepareArgs != null) && (prepareArgs.OutputValid == OutputValidity.ValueValid))
			{
				if (e is LedValueEventArgs ledValueArgs)
				{
					SetLedState(ledValueArgs.LedStatus == LedStatus.On);
				}
			}
		}
		
		public override void Prepare(PrepareEventArgs e)
		{
			_prepareArgs = e;

			if (_prepareArgs.OutputValid != OutputValidity.ValueValid)
			{
				SetLedState(false);
			}
		}

		#endregion
	}

	#endregion
}
