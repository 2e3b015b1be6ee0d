using System.Windows;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared.Functions
{
    /// <summary>
    /// An app window's visibility ("App.Visible"), shown to the panels as an LED: the window sends
    /// On or Off to the displays when it is shown or hidden. It takes no input.
    /// </summary>
    public class WindowVisibilityAssignerFunction : AssignerFunction
    {
        public WindowVisibilityAssignerFunction(Window window, FunctionId functionId)
            : base(functionId, DisplayAs.Led, window.IsVisible ? LedValueEventArgs.On : LedValueEventArgs.Off,
                InputValidity.InputInvalid, OutputValidity.Valid)
        {
        }

        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
