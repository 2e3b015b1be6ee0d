/*
 * Forwards switch presses to whichever function is named by the currently selected favourite view
 * text, and lights its own LED while the switch is held. The constructor assigns a helper event
 * control to the "SelectedSSFavoriteView" function. Each text change from that function reassigns
 * a second, send-only helper control to the function the text names. Input then sends each switch
 * event through that second control.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

public class GotoSSFavouriteViewFunction : AssignerFunction
{
    private readonly SendOnlyAssignerControl _sendFavCtrl;
    private readonly AssignerRegularity _regularity;
    private readonly int _regular;
    private readonly int _index;

    public GotoSSFavouriteViewFunction(string name, AssignerRegularity regularity, int regular, int index)
        : base(name, regularity, regular, index, DisplayAs.Onoff, LedValueEventArgs.Off)
    {
        _regularity = regularity;
        _regular = regular;
        _index = index;
        var eventAssignerCtrl = new EventAssignerControl(name + "_HelperCtrl", regularity, regular, index);
        _sendFavCtrl = new SendOnlyAssignerControl(name + "_HelperSelectControl", regularity, regular, index);
        // The handler is attached before the assignment, so a value delivered while the assignment
        // runs still reaches it.
        eventAssignerCtrl.DisplayChanged += SelectedFavouriteDisplayChanged;
        PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(eventAssignerCtrl, "SelectedSSFavoriteView", _regularity, _regular, _index);
    }

    private void SelectedFavouriteDisplayChanged(object sender, ValueEventArgs e)
    {
        var favView = e as TextValueEventArgs;
        if (favView != null)
        {
            // The send-only control is re-pointed at the function whose name is the favourite
            // text, keeping this function's regularity, regular and index.
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(_sendFavCtrl, favView.TxtValue, _regularity, _regular, _index);
        }
        else
        {
            PriroraAssert.Assert(false, "GotoSSFavouriteViewFunction.SelectedFavouriteDisplayChanged received unsupported value type for new Favourite: " + e);
        }
    }

    protected override void Input(ValueEventArgs e)
    {
        var switchInput = e as SwitchValueEventArgs;
        if (switchInput != null)
        {
            // Forwarding is skipped while the helper's input is not valid, but the LED feedback
            // below still follows the switch.
            if (_sendFavCtrl.InputValid)
            {
                _sendFavCtrl.Send(e);
            }

            // Only Down and Up change the LED; other switch types leave it as it is, and
            // non-switch input is ignored.
            if (switchInput.SwitchValue == SwitchEventType.Down)
            {
                SendToDisplays(LedValueEventArgs.On);
            }
            else if (switchInput.SwitchValue == SwitchEventType.Up)
            {
                SendToDisplays(LedValueEventArgs.Off);
            }
        }
    }
}
