/*
 * Base for tile test functions. It sets up the AssignerFunction for switch input and LED-status
 * output and provides shared green-on and off LED arguments. It calls OrderPane each time TestMode
 * is set. UpdateSoakColour sends a steady On in the given colour to the displays.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement
{
  public abstract class TileTestFunction : AssignerFunction
  {
    protected static readonly ValueEventArgs LedArgsOn = LedValueEventArgs.Create(LedStatus.On, LedColourType.Green);
    protected static readonly ValueEventArgs LedArgsOff = LedValueEventArgs.Off;

    protected TileTestFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs, 
      ValueEventArgs initialValue = null) :
      base(name, regularity, regular, index, displayAs, initialValue, InputValidity.SwitchEventInput, 
        OutputValidity.LedStatusOutput, DisplayUnits.Sec, LedColourType.None, true)
    {
    }

    private TileTestModeType m_testMode;

    public virtual TileTestModeType TestMode
    {
      get
      {
        return m_testMode;
      }
      set
      {
        // The field is set before OrderPane runs, so overrides read the new mode.
        m_testMode = value;
        OrderPane();
      }
    }

    internal abstract void OrderPane();

    public virtual void UpdateSoakColour(LedColourType colour)
    {
      this.SendToDisplays(LedValueEventArgs.Create(LedStatus.On, colour));
    }
  }
}
