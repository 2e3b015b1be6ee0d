namespace PRIRORA.GraphicsAssignerLib.GroupHelpers
{
  using AssignerLib;
  using NetworkTypes;

  /// <summary>
  /// Functions which get the bank of a slot.
  /// </summary>
  public class EffectsRackSlotIdToRegularityRegularHelper
  {
    /// <summary>
    /// Set in the prepare handler. It must reach WRITE_READ_VALUE before slot IDs are passed on.
    /// </summary>
    private OutputValidity _slotOutputValidity;
    private readonly PageEditorFunction _effectRackSlotToIdConverter;


    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="namePrefix">
    /// Name prefix for functions to create.
    /// </param>
    /// <param name="regularity">
    /// The regularity of the created functions.
    /// </param>
    /// <param name="regular">
    /// The regular of the created functions.
    /// </param>
    /// <param name="index">
    /// The index of the created functions.
    /// </param>
    public EffectsRackSlotIdToRegularityRegularHelper(string namePrefix, AssignerRegularity regularity, int regular, int index)
    {
      // This function mirrors the slot's regularity and regular to its displays. The control below
      // feeds it.
      this._effectRackSlotToIdConverter = new PageEditorFunction(
        namePrefix + ".Fn", regularity, regular, index);

      // The control is held only by its event subscriptions, and its name matches the function's
      // prefix.
      var slotGetter = new EventAssignerControl(namePrefix + ".Ctrl", regularity, regular, index);
      slotGetter.PrepareChanged += this.HandleOutputValidity;

      slotGetter.DisplayChanged += this.HandleSlotIdChanged;
    }


    /// <summary>
    /// Clears the path regularity and regular to send if the output validity is certain not to produce new slot id.
    /// </summary>
    /// <param name="sender">
    /// Unused.
    /// </param>
    /// <param name="e">
    /// The argument indicating the output validity.
    /// </param>
    private void HandleOutputValidity(object sender, PrepareEventArgs e)
    {
      this._slotOutputValidity = e.OutputValid;
      // When the output is not valid, the displays are cleared at once instead of keeping a stale
      // slot.
      if (this._slotOutputValidity == OutputValidity.NOT_VALID)
      {
        this._effectRackSlotToIdConverter.SendToDisplays(RegularityRegularValueEventArgs.NotSet);
      }
    }


    /// <summary>
    /// Respond to new effects rack slot ids received by the control.
    /// </summary>
    /// <param name="sender">
    /// Unused.
    /// </param>
    /// <param name="e">
    /// The argument containing the read path.
    /// </param>
    private void HandleSlotIdChanged(object sender, NetworkTypes.ValueEventArgs e)
    {
      var slotId = e as EffectsRackSlotIdValueEventArgs;

      // Check that the data is ok.
      if (null != slotId && this._slotOutputValidity == OutputValidity.WRITE_READ_VALUE)
      {
        // Only 5FX rack slots or NONE are forwarded. Other regularities with valid data fall
        // through and clear the displays.
        if (slotId.Regularity == AssignerRegularity.ASSIGNER_REG_EFFECTS_RACK_5FX ||
            slotId.Regularity == AssignerRegularity.ASSIGNER_REG_NONE)
        {
          this._effectRackSlotToIdConverter.SendToDisplays(
            new RegularityRegularValueEventArgs(slotId.Regularity, slotId.Regular));
          return;
        }
      }

      // Invalid data, the wrong argument type or another regularity clears the displays.
      this._effectRackSlotToIdConverter.SendToDisplays(RegularityRegularValueEventArgs.NotSet);
    }


    /// <summary>
    /// Function which displays the regularity and regular of the slot; it takes no input.
    /// </summary>
    private class PageEditorFunction : AssignerFunction
    {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="name">
      /// The name of the function.
      /// </param>
      /// <param name="regularity">
      /// The regularity of the function.
      /// </param>
      /// <param name="regular">
      /// The regular of the function.
      /// </param>
      /// <param name="index">
      /// The index of the function.
      /// </param>
      public PageEditorFunction(string name, AssignerRegularity regularity, int regular, int index)
        : base(
          name,
          regularity,
          regular,
          index,
          DisplayAs.DISPLAY_AS_REGULARITY_REGULAR,
          null,
          InputValidity.WRITE_VALID,
          OutputValidity.WRITE_READ_VALUE,
          DisplayUnits.NO_UNITS,
          LedColourType.LED_COLOUR_DEFAULT,
          true)
      {
      }


      /// <summary>
      /// Input is ignored.
      /// </summary>
      /// <param name="e">
      /// Unused.
      /// </param>
      protected override void Input(ValueEventArgs e)
      {
      }
    }
  }
}
