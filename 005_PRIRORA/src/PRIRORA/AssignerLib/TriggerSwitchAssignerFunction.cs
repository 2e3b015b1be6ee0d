/*
 * Base for push-button functions that run an action. A registered press sets the pressed state,
 * sends the LED status and calls the subclass's TriggerInput. A release only updates the LED, and
 * a trigger event only calls TriggerInput. The pressed and released LED statuses can be changed at
 * any time and are re-sent at once. A null status means no LED update is sent in that state, and
 * losing input clears the pressed state.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  public abstract class TriggerSwitchAssignerFunction : DisableableAssignerFunction
  {
    protected abstract void TriggerInput();

    protected TriggerSwitchAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, LedStatus? pressedLedStatus = LedStatus.FixedOn, LedStatus? releasedLedStatus = LedStatus.Off, LedStatus? initialLedStatus = null, LedColourType baseColour = LedColourType.None, string[] legends = null)
      : this(new FunctionId(name, regularity, regular, index), pressedLedStatus, releasedLedStatus, initialLedStatus, baseColour, legends)
    {
    }

    /// <summary>
    /// The initial display value is initialLedStatus if given, otherwise the released status,
    /// otherwise null; with the defaults this is Off.
    /// </summary>
    protected TriggerSwitchAssignerFunction(FunctionId functionId, LedStatus? pressedLedStatus = LedStatus.FixedOn, LedStatus? releasedLedStatus = LedStatus.Off, LedStatus? initialLedStatus = null, LedColourType baseColour = LedColourType.None, string[] legends = null)
      : base(functionId, DisplayAs.ReadOnlyLed,
          initialLedStatus.HasValue ? initialLedStatus.Value.ToLedValueEventArgs() : releasedLedStatus.HasValue ? releasedLedStatus.Value.ToLedValueEventArgs() : null,
          InputValidity.Valid, OutputValidity.Valid, DisplayUnits.None, baseColour)
    {
      m_pressedLedStatus = pressedLedStatus;
      m_releasedLedStatus = releasedLedStatus;

      if (legends != null)
      {
        AddLegends(legends);
      }
    }

    #region Input

    private bool m_isPressed;

    protected internal override void Input(ValueEventArgs e)
    {
      SwitchValueEventArgs switchValueEventArgs = e as SwitchValueEventArgs;
      if (switchValueEventArgs == null)
      {
        return;
      }

      // The LED is sent before TriggerInput, so the display shows the pressed state while the
      // action runs.
      if (switchValueEventArgs.SwitchValue == SwitchEventType.OnRegistered)
      {
        m_isPressed = true;
        SendLedStatus();
        TriggerInput();
      }
      else if (switchValueEventArgs.SwitchValue == SwitchEventType.OffRegistered)
      {
        m_isPressed = false;
        SendLedStatus();
      }
      else if (switchValueEventArgs.SwitchValue == SwitchEventType.Triggered)
      {
        TriggerInput();
      }
    }

    #endregion

    #region Disable/Enable handling

    private LedStatus? m_pressedLedStatus;

    /// <summary>
    /// Re-sends the status for the current state, so while released this sends the released status
    /// again.
    /// </summary>
    public void SetPressedLedStatus(LedStatus pressedLedStatus)
    {
      m_pressedLedStatus = pressedLedStatus;

      SendLedStatus();
    }

    private LedStatus? m_releasedLedStatus;

    public void SetReleasedLedStatus(LedStatus releasedLedStatus)
    {
      m_releasedLedStatus = releasedLedStatus;

      SendLedStatus();
    }

    /// <summary>
    /// Only NoInput is handled here. It releases a held button so the LED does not stay in its
    /// pressed state.
    /// </summary>
    protected override void OnInputValidityChanged(InputValidity newInputValidity)
    {
      if (newInputValidity == InputValidity.NoInput)
      {
        m_isPressed = false;
        SendLedStatus();
      }
    }

    private void SendLedStatus()
    {
      var ledStatus = m_isPressed
        ? m_pressedLedStatus
        : m_releasedLedStatus;

      // A null status sends nothing, so the display keeps its last LED value.
      if (ledStatus.HasValue)
      {
        SendToDisplays(ledStatus.Value.ToLedValueEventArgs());
      }
    }

    #endregion
  }
}
