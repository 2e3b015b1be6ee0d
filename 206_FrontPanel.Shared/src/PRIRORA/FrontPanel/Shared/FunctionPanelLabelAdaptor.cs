using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared
{
    /// <summary>
    /// The function panel adaptor of one panel position (a tile strip's function panel, a master tile fader's, the
    /// control tile's context panel): for each element of the panel (title, switches and their labels, encoder,
    /// fader backstop) a control and a function named prefix + "FPAdaptor." + element. The main screen's function
    /// panel groups assign the controls to the function panel's functions; the panel's own controls are assigned to
    /// the functions. Each pair passes values, legends and validity straight through, both ways.
    /// </summary>
    public class FunctionPanelLabelAdaptor
    {
        private readonly StraightThroughFunction title;
        private readonly StraightThroughFunction topLeftSwitch;
        private readonly StraightThroughFunction topLeftLabel;
        private readonly StraightThroughFunction encoder;
        private readonly StraightThroughFunction encoderPress;
        private readonly StraightThroughFunction encoderTouch;
        private readonly StraightThroughFunction encoderLabel;
        private readonly StraightThroughFunction bottomLeftSwitch;
        private readonly StraightThroughFunction bottomLeftLabel;
        private readonly StraightThroughFunction bottomRightSwitch;
        private readonly StraightThroughFunction bottomRightLabel;

        public FunctionPanelLabelAdaptor(string prefix, AssignerRegularity regularity, int regular = 0)
        {
            title = Element(prefix, "Title", regularity, regular);
            topLeftSwitch = Element(prefix, "TopLeftSwitch", regularity, regular);
            topLeftLabel = Element(prefix, "TopLeftLabel", regularity, regular);
            encoder = Element(prefix, "Encoder", regularity, regular);
            encoderPress = Element(prefix, "EncoderPress", regularity, regular);
            encoderTouch = Element(prefix, "Encoder.Touch", regularity, regular);
            encoderLabel = Element(prefix, "EncoderLabel", regularity, regular);
            Element(prefix, "EncoderPressLabel", regularity, regular);
            Element(prefix, "FaderBackstop", regularity, regular);
            bottomLeftSwitch = Element(prefix, "BottomLeftSwitch", regularity, regular);
            bottomLeftLabel = Element(prefix, "BottomLeftLabel", regularity, regular);
            bottomRightSwitch = Element(prefix, "BottomRightSwitch", regularity, regular);
            bottomRightLabel = Element(prefix, "BottomRightLabel", regularity, regular);
        }

        public ControlId TitleControlId => title.ControlId;
        public ControlId TopLeftSwitchControlId => topLeftSwitch.ControlId;
        public ControlId TopLeftLabelControlId => topLeftLabel.ControlId;
        public ControlId EncoderControlId => encoder.ControlId;
        public ControlId EncoderPressControlId => encoderPress.ControlId;
        public ControlId EncoderLabelControlId => encoderLabel.ControlId;
        public ControlId BottomLeftSwitchControlId => bottomLeftSwitch.ControlId;
        public ControlId BottomLeftLabelControlId => bottomLeftLabel.ControlId;
        public ControlId BottomRightSwitchControlId => bottomRightSwitch.ControlId;
        public ControlId BottomRightLabelControlId => bottomRightLabel.ControlId;

        public FunctionId TitleFunctionId => title.FunctionId;
        public FunctionId TopLeftSwitchFunctionId => topLeftSwitch.FunctionId;
        public FunctionId TopLeftLabelFunctionId => topLeftLabel.FunctionId;
        public FunctionId EncoderFunctionId => encoder.FunctionId;
        public FunctionId EncoderPressFunctionId => encoderPress.FunctionId;
        public FunctionId EncoderTouchFunctionId => encoderTouch.FunctionId;
        public FunctionId EncoderLabelFunctionId => encoderLabel.FunctionId;
        public FunctionId BottomLeftSwitchFunctionId => bottomLeftSwitch.FunctionId;
        public FunctionId BottomLeftLabelFunctionId => bottomLeftLabel.FunctionId;
        public FunctionId BottomRightSwitchFunctionId => bottomRightSwitch.FunctionId;
        public FunctionId BottomRightLabelFunctionId => bottomRightLabel.FunctionId;

        private static StraightThroughFunction Element(string prefix, string element, AssignerRegularity regularity, int regular)
        {
            string name = prefix + "FPAdaptor." + element;
            return new StraightThroughFunction(new FunctionId(name, regularity, regular, 0), new ControlId(name, regularity, regular, 0));
        }
    }
}
