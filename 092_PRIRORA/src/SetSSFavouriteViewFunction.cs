/*
 * Sets a fixed favourite view name into the "SelectedSSFavoriteView" function and shows whether
 * that name is the current selection. One helper control handles both directions: its display
 * changes drive this function's LED, and sending on it writes a new selection. The LED therefore
 * follows the selected function's value, not the switch itself.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

public class SetSSFavouriteViewFunction : AssignerFunction
{
    private readonly string _favouriteName;
    private readonly EventAssignerControl _eventAssignerCtrl;

    public SetSSFavouriteViewFunction(string name, AssignerRegularity regularity, int regular, int index, string selectionFunctionName)
        : base(name, regularity, regular, index, DisplayAs.Onoff, null)
    {
        _favouriteName = selectionFunctionName;
        _eventAssignerCtrl = new EventAssignerControl(name + "_HelperCtrl", regularity, regular, index);
        _eventAssignerCtrl.DisplayChanged += SelectedFavouriteDisplayChanged;
        PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(_eventAssignerCtrl, "SelectedSSFavoriteView", regularity, regular, index);
    }

    private void SelectedFavouriteDisplayChanged(object sender, ValueEventArgs e)
    {
        var favView = e as TextValueEventArgs;
        if (favView != null)
        {
            // The LED is On only when the selected text equals this favourite name exactly; any
            // other text turns it Off.
            LedValueEventArgs activeVal = favView.TxtValue == _favouriteName ? LedValueEventArgs.On : LedValueEventArgs.Off;
            SendToDisplays(activeVal);
        }
        else
        {
            PriroraAssert.Assert(false, "SetSSFavouriteViewFunction received unsupported value from Selected Favourite function: " + e);
        }
    }

    protected override void Input(ValueEventArgs e)
    {
        var switchInput = e as SwitchValueEventArgs;
        if (switchInput != null)
        {
            // Down and Latch write the name; Up is ignored, and the LED updates only when the
            // selected value comes back.
            if (switchInput.SwitchValue == SwitchEventType.Down || switchInput.SwitchValue == SwitchEventType.Latch)
            {
                _eventAssignerCtrl.Send(new TextValueEventArgs(_favouriteName));
            }
        }
        else
        {
            PriroraAssert.Assert(false, "SetSSFavouriteViewFunction received unsupported input " + e);
        }
    }
}
