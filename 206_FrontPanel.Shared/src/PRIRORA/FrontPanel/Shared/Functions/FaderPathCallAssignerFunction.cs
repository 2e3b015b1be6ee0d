using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared.Functions
{
    /// <summary>
    /// The call switch of a fader's path ("FocusFaderCallPath", "MasterFaderCallPath"): its presses go to the
    /// fader's path function, which calls the path to the screens; its LED shows what that function shows.
    /// </summary>
    public class FaderPathCallAssignerFunction : AssignerFunction
    {
        private readonly EventAssignerControl pathControl;

        public FaderPathCallAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, NetworkFunctionId faderPath)
            : base(name, regularity, regular, index, DisplayAs.Switch, LedValueEventArgs.Off, InputValidity.Valid, OutputValidity.Valid)
        {
            pathControl = new EventAssignerControl(name + ".PathControl", regularity, regular, index);
            pathControl.DisplayChanged += (sender, value) =>
            {
                if (value is LedValueEventArgs)
                {
                    SendToDisplays(value);
                }
            };
            AssignerLib.Assigner.TheAssigner.AssignById(pathControl, faderPath, faderPath.Location);
        }

        protected override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs)
            {
                pathControl.Send(e);
            }
        }
    }
}
