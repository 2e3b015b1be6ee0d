/*
 * Builds a strip's function panel as one container of twelve child controls: a function-name
 * label, an encoder knob with touch and press switches, labels for the knob and press, and three
 * buttons each with a label. LoadInScope registers the children under scope-relative names.
 * MakeInitialAssignments then binds each child's ControlId to a function name through the global
 * assigner, tagged with the node given to the constructor. A single colour, FunctionLabelColour,
 * is kept in step with the name label and the knob through their MainColourChanged events.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using System;
using System.Collections.Generic;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
    public class FunctionPanelViewModel : ContainerViewModel, ILoadsInAssignerScope, IMakesInitialAssignments
    {
        /// <summary>
        /// The encoder and button labels are capped at 10 characters; the function-name label gets
        /// 14.
        /// </summary>
        const int
            maxLabelLength = 10,
            functionNameMaxLabelLength = 14;
        /// <summary>
        /// Strip node number, set once in the constructor and passed as the node argument of every
        /// AssignByName call.
        /// </summary>
        private readonly int node;

        public FunctionPanelViewModel(int number)
        {
            node = number;

            // Each child is created, stored in its property and added to the container in a single
            // expression, so the properties are filled before the event wiring below runs.
            AddChildren(
                FunctionNameLabel = new LabelDisplayViewModel {MaxLabelLength = functionNameMaxLabelLength},
                EncoderKnob = new RealAssignerControlViewModel(),
                EncoderTouch = new LedSwitchAssignerControlViewModel(),
                EncoderSwitch = new LedSwitchAssignerControlViewModel(),
                EncoderKnobLabel = new LabelDisplayViewModel {MaxLabelLength = maxLabelLength},
                EncoderSwitchLabel = new LabelDisplayViewModel {MaxLabelLength = maxLabelLength},
                Button1 = new LedSwitchAssignerControlViewModel(),
                Button2 = new LedSwitchAssignerControlViewModel(),
                Button3 = new LedSwitchAssignerControlViewModel(),
                Label1 = new LabelDisplayViewModel {MaxLabelLength = maxLabelLength},
                Label2 = new LabelDisplayViewModel {MaxLabelLength = maxLabelLength},
                Label3 = new LabelDisplayViewModel {MaxLabelLength = maxLabelLength}
            );

            // Both sources feed the same handler, so a colour change on either one recomputes
            // FunctionLabelColour.
            FunctionNameLabel.MainColourChanged += UpdateColorForFunctionPanel;
            EncoderKnob.MainColourChanged += UpdateColorForFunctionPanel;
        }

        public LabelDisplayViewModel FunctionNameLabel { get; private set; }
        public RealAssignerControlViewModel EncoderKnob { get; private set; }
        public LabelDisplayViewModel EncoderKnobLabel { get; private set; }
        public LedSwitchAssignerControlViewModel EncoderSwitch { get; private set; }
        public LabelDisplayViewModel EncoderSwitchLabel { get; private set; }
        public LedSwitchAssignerControlViewModel EncoderTouch { get; private set; }
        public LedSwitchAssignerControlViewModel Button1 { get; private set; }
        public LabelDisplayViewModel Label1 { get; private set; }
        public LedSwitchAssignerControlViewModel Button2 { get; private set; }
        public LabelDisplayViewModel Label2 { get; private set; }
        public LedSwitchAssignerControlViewModel Button3 { get; private set; }
        public LabelDisplayViewModel Label3 { get; private set; }

        private LedColourType functionLabelColour;

        /// <summary>
        /// The setter raises PropertyChanged only on a real change, so setting the same colour
        /// twice notifies once.
        /// </summary>
        public LedColourType FunctionLabelColour
        {
            get { return functionLabelColour; }
            set
            {
                if (functionLabelColour != value)
                {
                    functionLabelColour = value;

                    OnPropertyChanged(nameof(FunctionLabelColour));
                }
            }
        }

        /// <summary>
        /// The name label's colour wins unless it is Off, in which case the knob's colour is used.
        /// For example, name label Off and knob Green gives Green, while name label Red and knob
        /// Green gives Red.
        /// </summary>
        private void UpdateColorForFunctionPanel(object sender, EventArgs args)
        {
            FunctionLabelColour = FunctionNameLabel.MainColour == LedColourType.Off ?
                EncoderKnob.MainColour : FunctionNameLabel.MainColour;
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The extended scope adds "FunctionPanel." before the names below are built. The using
            // block disposes it as soon as BuildAssignerControls returns.
            using (var fpScope = assignerScope.Extend("FunctionPanel."))
                fpScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { FunctionNameLabel, "FunctionName" },
                    { EncoderKnob, "FunctionKnob" },
                    { EncoderTouch, "EncoderTouch" },
                    { EncoderSwitch, "EncoderSwitch" },
                    { EncoderKnobLabel, "EncoderLabel" },
                    { EncoderSwitchLabel, "EncoderSwitchLabel" },
                    { Button1, "Button1" },
                    { Button2, "Button2" },
                    { Button3, "Button3" },
                    { Label1, "Label1" },
                    { Label2, "Label2" },
                    { Label3, "Label3" }
                });
        }

        /// <summary>
        /// Pairs each child's ControlId with a function name. The name is given without its
        /// "StripFP." prefix, which AssignStripUiControl adds.
        /// </summary>
        public void MakeInitialAssignments()
        {
            AssignStripUiControl(FunctionNameLabel.ControlId,       "FPAdaptor.Title");
            AssignStripUiControl(EncoderKnob.ControlId,             "FPAdaptor.Encoder");
            AssignStripUiControl(EncoderSwitch.ControlId,           "FPAdaptor.EncoderPress");
            AssignStripUiControl(EncoderTouch.ControlId,            "FPAdaptor.Encoder.Touch");
            AssignStripUiControl(EncoderKnobLabel.ControlId,        "FPAdaptor.EncoderLabel");
            AssignStripUiControl(EncoderSwitchLabel.ControlId,      "FPAdaptor.EncoderPressLabel");
            AssignStripUiControl(Button1.ControlId,                 "FPAdaptor.TopLeftSwitch");
            AssignStripUiControl(Label1.ControlId,                  "FPAdaptor.TopLeftLabel");
            AssignStripUiControl(Button2.ControlId,                 "FPAdaptor.BottomLeftSwitch");
            AssignStripUiControl(Label2.ControlId,                  "FPAdaptor.BottomLeftLabel");
            AssignStripUiControl(Button3.ControlId,                 "FPAdaptor.BottomRightSwitch");
            AssignStripUiControl(Label3.ControlId,                  "FPAdaptor.BottomRightLabel");
        }

        /// <summary>
        /// Every call uses the FunctionPanel control location, the user-interface function location
        /// and Stereo regularity. Only the id and the name vary between calls.
        /// </summary>
        private void AssignStripUiControl(ControlId id, string name)
        {
            const AssignerControlLocation location = AssignerControlLocation.FunctionPanel;
            const AssignerFunctionLocation functionLocation = AssignerFunctionLocation.UserInterfaceLocation;
            const string prefix = "StripFP.";

            // For example, name "FPAdaptor.Title" is assigned as "StripFP.FPAdaptor.Title" on this
            // panel's node, with 0 as the following argument.
            AssignerLib.Assigner.TheAssigner.AssignByName(id, location, prefix + name, AssignerRegularity.Stereo, node, 0, functionLocation: functionLocation);
        }
    }
}
