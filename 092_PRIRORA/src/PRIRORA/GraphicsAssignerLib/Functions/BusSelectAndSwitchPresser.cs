/*
 * Stands in for a bus-select function and, once the bus is selected, turns each input into a full
 * press of a second function. Prepare data and display messages from the bus-select function are
 * re-published as this function's own. Two flags link the event handlers to Input. The prepare
 * handler records whether the pressed function's input and output are both valid. The display
 * handler marks the bus selected when the pressed function's LED blinks fast. Input reads the
 * selected flag to choose between pressing the second function and passing the input through to
 * the bus-select function.
 */
using PRIRORA.NetworkTypes;

using PRIRORA.GraphicsAssignerLib;

using PRIRORA.AssignerLib;

namespace PRIRORA.GraphicsAssignerLib.Functions
{
    /// <summary>
    ///  A function that enables an EventAssignerControl and
    ///  another injected function
    /// </summary>
    public class BusSelectAndSwitchPresser : AssignerFunction
    {
        /// <summary>
        /// Wrapper assigned to the function pressed on input; its prepare and display events are
        /// what set the selection flags.
        /// </summary>
        private readonly EventAssignerControl m_controlWrapper;
        /// <summary>
        /// Wrapper assigned to the bus-select function; it receives the inputs that are passed
        /// through.
        /// </summary>
        private readonly EventAssignerControl m_busSelectWrapper;
	    
	    /// <summary>
	    /// Holds the validity from the pressed function's last prepare data.
	    /// </summary>
	    private bool m_inputValid;
	    /// <summary>
	    /// Read by Input to choose between pressing and passing through.
	    /// </summary>
	    private bool m_busIsSelected;

        public BusSelectAndSwitchPresser(string name,
			AssignerRegularity regularity,
            int regular,
            int index,
            NetworkFunctionId busSelectFunctionId,
			NetworkFunctionId functionIdToPressOnInput)
            : base(name, regularity, regular, index, DisplayAs.Off, null, InputValidity.Valid,
            OutputValidity.Valid, DisplayUnits.Int, LedColourType.Off, true)
        {
            // Grab the wrapper for the bus select function.
            m_busSelectWrapper = new EventAssignerControl(busSelectFunctionId.Name + "SelectAndPressCtrl",
                busSelectFunctionId.Regularity, busSelectFunctionId.Regular, busSelectFunctionId.Index);
            m_busSelectWrapper.PrepareChanged += PassOnPrepareData;
            m_busSelectWrapper.DisplayChanged += PassOnMessage;
            AssignerLib.Assigner.TheAssigner.AssignById(m_busSelectWrapper, busSelectFunctionId,
                busSelectFunctionId.Location);

            // Grab the wrapper for the function being pressed on input
            m_controlWrapper = new EventAssignerControl(busSelectFunctionId.Name + "SelectAndPressExtraPressCtrl",
                busSelectFunctionId.Regularity, busSelectFunctionId.Regular, busSelectFunctionId.Index);
            m_controlWrapper.PrepareChanged += OnPrepareChanged;
            m_controlWrapper.DisplayChanged += OnControlChanged;
            AssignerLib.Assigner.TheAssigner.AssignById(m_controlWrapper, functionIdToPressOnInput,
                functionIdToPressOnInput.Location);
        }

        private void PassOnPrepareData(object sender, PrepareEventArgs e)
        {
            HelperFunctions.PassOnPrepareData(e, this, true, true, true, true);
        }

        private void PassOnMessage(object sender, ValueEventArgs e)
        {
            SendToDisplays(e);
        }

		private void OnPrepareChanged(object sender, PrepareEventArgs e)
	    {
			// Check for errors.
			m_inputValid = e.InputValid == InputValidity.Valid && e.OutputValid == OutputValidity.Valid;

			// Invalid prepare data clears the selection, so inputs go to the bus-select function
			// until a new fast-blink display arrives.
			if (!m_inputValid)
			{
				m_busIsSelected = false;
			}
	    }

	    private void OnControlChanged(object sender, ValueEventArgs e)
	    {
		    // Any non-LED display or LED status other than BlinkFast clears the flag. For example,
		    // valid prepare data followed by BlinkFast selects the bus, and a later On status
		    // deselects it.
		    m_busIsSelected = m_inputValid && e is LedValueEventArgs && ((LedValueEventArgs) e).LedStatus == LedStatus.BlinkFast;
	    }

		protected override void Input(ValueEventArgs e)
	    {
			// Only forward inputs that are valid
		    if (m_busIsSelected)
		    {
			    // Sends PrePress, Press and Release in that order as one complete press; the
			    // incoming value e is not forwarded in this branch.
			    m_controlWrapper.Send(SwitchValueEventArgs.PrePress);
			    m_controlWrapper.Send(SwitchValueEventArgs.Press);
			    m_controlWrapper.Send(SwitchValueEventArgs.Release);
		    }
		    else
		    {
				// Pass through to the base function
			    m_busSelectWrapper.Send(e);
		    }
	    }
    }
}
