using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerGroups;
using PRIRORA.Severity;

namespace PRIRORA.GraphicsAssignerLib
{

    /// <summary>
    /// Designed for changing the clip that is active depending on layer using
    /// up and down switch function buttons on an XPoint. A 'Layer' property is provided for the user to get the Layer
    /// if required. 
    /// 
    /// This Assigner only deals with one layer at a time.  It assigns the same clip number to all monitors, even though those monitors
    /// may be viewing different layers.  For this reason, layer-related things should only react when Assigned to monitor 1, 
    /// which is the main layer.
    /// </summary>
    public class SelectedPathGroupAssigner : RegularityRegularGroupAssigner
    {
        private string m_currentLayerName = null;
        private IAssignerLayer m_layer = null;
        private readonly EventTriggerSwitchAssignerFunction m_incrementFunction;
        private readonly EventTriggerSwitchAssignerFunction m_decrementFunction;
        private int m_layerPosition = -1;
        private bool m_inputValid;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SelectedPathGroupAssigner");

        public SelectedPathGroupAssigner(string controlGroupName, AssignerRegularity controlGroupRegularity, int controlGroupRegular,
                                         string functionGroupName, string layerName, NetworkFunctionId selectedPathFunctionId,
                                         FunctionGroupId blankFunctionGroupId = null, int? forceFunctionGroupRegular = null)
            : base(controlGroupName, controlGroupRegularity, controlGroupRegular,
                   functionGroupName, selectedPathFunctionId, blankFunctionGroupId, forceFunctionGroupRegular, false)
        {
            // Both step functions are registered under GuiControlRegularity at regular 0. Each one
            // only calls back into this assigner, and its LED flashes while its input is valid.
            m_incrementFunction = new LedEventTriggerSwitchAssignerFunction(controlGroupName + ".IncrementSelectedPath", AssignerRegularity.GuiControlRegularity, 0, 0, new string[] { "Inc" },
                                   IncrementSelectedPath, LedStatus.Flash, LedStatus.Off, LedColourType.NoColour);
            m_decrementFunction = new LedEventTriggerSwitchAssignerFunction(controlGroupName + ".DecrementSelectedPath", AssignerRegularity.GuiControlRegularity, 0, 0, new string[] { "Dec" },
                                  DecrementSelectedPath, LedStatus.Flash, LedStatus.Off, LedColourType.NoColour);

            // The assignment thread is started before the layer is looked up, so work it queues
            // can run before the layer and the step position are set.
            StartAssignmentThread();
            // Set up Layer after base constructor has run
            SetLayer(layerName);
            UpdateLayerPosition();
            UpdateIncDecValidity();
        }

        /// <summary>
        /// This Assigner only deals with one layer at a time.  It assigns the same clip number to all monitors, even though those monitors
        /// may be viewing different layers.  For this reason, layer-related things should only react when Assigned to monitor 1, 
        /// which is the main layer.
        /// </summary>
        /// <remarks>The Layer may be null.  Tests on the Layers properties length should be done to prevent indexing it when null</remarks>
        public IAssignerLayer Layer
        {
            get
            {
                return m_layer;
            }

            private set
            {
                m_layer = value;
            }
        }


        private void SetLayer(string layerName)
        {
            // An unchanged name returns at once. This includes null when no layer is held, so a
            // repeated name never triggers a second lookup or a second subscription.
            if (m_currentLayerName == layerName)
            {
                // No change
                return;
            }

            if (Layer != null)
            {
                // Unsubscribe from the old layer before replacing it. Otherwise the old layer
                // would keep calling this assigner after the switch.
                Layer.OnLayerChanged -= new LayerChangeDelegate(Layer_OnLayerChanged);
            }

            
            Layer = Singleton<LayerManager>.Instance.GetLayer(layerName);
            if (Layer != null)
            {
                m_currentLayerName = layerName;
                Layer.OnLayerChanged += new LayerChangeDelegate(Layer_OnLayerChanged);
            }
            else
            {
                // The name is cleared on a failed lookup so that a later call with the same name
                // tries the lookup again instead of returning early.
                m_currentLayerName = null;
                s_trace.TraceEvent(TraceEventType.Error,0, "SelectedPathGroupAssigner: Unknown layer {0}", layerName);
            }
        }

        private void Layer_OnLayerChanged(int layerIndex, int regular)
        {
            UpdateLayerPosition();
            UpdateIncDecValidity();
        }

        /// <summary>
        /// Event triggered when m_selectedRegularityRegularControl receives a prepare notification
        /// </summary>
        /// <param name="sender">The Control that sent the event</param>
        /// <param name="e">The arguments that were passed with that event (contains the validity of the input)</param>
        protected override void m_selectedRegularityRegularControl_PrepareChanged(object sender, PrepareEventArgs e)
        {

            // validity event allowed onwards to functions
            base.m_selectedRegularityRegularControl_PrepareChanged(sender, e);
            // The base handler runs first and passes the validity on to the functions. Only then
            // is the flag stored and the step buttons refreshed.
            m_inputValid = e.InputValid == InputValidity.Valid;
            UpdateIncDecValidity();
        }

        /// <summary>
        /// Make sure the regularity and clip number are valid with respect to any parent filter
        /// </summary>
        /// 
        protected override void ApplyRegularityRegular()
        {
            base.ApplyRegularityRegular();
            UpdateLayerPosition();
            UpdateIncDecValidity();
        }

        /// <summary>
        /// Look up the position of the set off regularity and regular  in the active layer
        /// </summary>
        /// 
        private void UpdateLayerPosition()
        {
            if (Layer != null)
            {
                // Search layer for regularity/regular so currently selected
                // position is known for incrementing and decrementing
                // If not found, it is because layer changed and regularity/regular are not
                // available in new layer.
                m_layerPosition = Layer.IndexOfRegular(0, m_selectedPathRegular, m_selectedPathRegularity);
            }
            else
            {
                m_layerPosition = -1;
            }
        }

        /// <summary>
        /// Make sure inc and dec function buttons are illuminated depending on whether
        /// the input is valid and the current position is known within layer
        /// </summary>
        private void UpdateIncDecValidity()
        {
            // Calls can arrive before the constructor has assigned both functions. Until then the
            // fields are null, so nothing is updated.
            if (m_incrementFunction != null && m_decrementFunction != null)
            {
                // Both buttons share one validity. For example, with valid input but position -1,
                // both are Invalid.
                InputValidity anOk = (m_inputValid && m_layerPosition >= 0) ? InputValidity.Valid : InputValidity.Invalid;
                m_incrementFunction.SetInputValidity(anOk, true);
                m_decrementFunction.SetInputValidity(anOk, true);
            }
        }

        /// <summary>
        /// Go down or up layer for next position with valid regularity and regular
        /// </summary>
        /// <param name="step">1 or -1 to select direction to search</param>
        private void StepSelectedPath(int step)
        {

            if (Layer == null || step == 0)
            {
                return;
            }

            int regulars = Layer.GetNumberOfRegulars();
            // The search starts one entry past the current position and moves one entry at a time,
            // skipping entries that cannot be read or have a Null regularity. From position 3
            // going back it tries 2, 1, 0. From -1 going back it stops at once. If it reaches
            // either end without a match, nothing is sent.
            for (int i = m_layerPosition + step; i >= 0 && i < regulars; i += (step > 0 ? 1 : -1))
            {
                if (Layer.GetRegular(i, out int regular, out AssignerRegularity regularity) && regularity != AssignerRegularity.Null)
                {
                    // Only the first usable entry is sent. The stored position is not changed
                    // here; it is refreshed when the new regularity and regular are applied.
                    SendRegularityRegular(regularity, regular);
                    break;
                }
            }
        }

        /// <summary>
        /// An event to enable the regularity / regulars to be passed between multiple
        /// users of Assigner limiter functions.
        /// </summary>
        /// <param name="regularity">The Regularity requested</param>
        /// <param name="regular">The Regular requested</param>
        private void SendRegularityRegular(AssignerRegularity regularity, int regular)
        {
            // The request goes out through the selected-path control rather than being applied
            // locally. This lets other users of the limiter functions see it.
            m_selectedRegularityRegularControl.Send(new RegularityRegularValueEventArgs(regularity, regular));
        }

        /// <summary>
        /// Called when 'up' function button touched
        /// </summary>
        private void IncrementSelectedPath()
        {
            StepSelectedPath(1);           // search forwards
        }

        /// <summary>
        /// Called when 'down' function button touched
        /// </summary>
        private void DecrementSelectedPath()
        {
            StepSelectedPath(-1);          // search backwards
        }

    }

}
