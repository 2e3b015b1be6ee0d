/*
 * Drives a single-colour tile LED with three separate messages: main level, alt level and LED
 * value. Every base-class change, whether status, main or alt brightness, or backlight, goes
 * through UpdateAllTileData. That method works out all three values and sends only the ones that
 * differ from the last value sent, unless forceSend is true. Backlit display overrides everything:
 * both levels are set from 0 percent and the LED value is TileLedOn. Resend forces all three
 * messages while holding the shared output lock.
 */
namespace PRIRORA.DeviceManagement.IO.Leds
{
  using TempestSerialProtocol;
  using NetworkTypes;

  public class MonoLed : TileLed
  {
    private const byte c_maxProxLedValue = (byte)255;
    private const float c_minLedValue = 0f;
    private const double c_altLedFactor = 0.2;
    /// <summary>
    /// These are nullable so the first update after construction always sends, because null never
    /// equals a byte.
    /// </summary>
    private byte? m_previousMonoLedValue;
    private byte? m_previousMainBrightness;
    private byte? m_previousAltBrightness;
    /// <summary>
    /// Built from 0 percent, so GetMonoLedValue gives 255 * 0 / 100 = 0 for both levels while
    /// backlit.
    /// </summary>
    private static readonly byte s_backlitMonoLedValue = GetMonoLedValue(0d);

    public MonoLed(PriroraDevice tile, int num) : base(tile, num)
    {
    }

    /// <summary>
    /// Scales a percentage onto 0–255 and truncates. For example, 50 gives 255 * 50 / 100 = 127.5,
    /// which becomes 127.
    /// </summary>
    private static byte GetMonoLedValue(double percentage)
    {
      return (byte)(c_maxProxLedValue * percentage / 100);
    }

    protected void SendLedValueToTile(byte ledValue)
    {
      // The three Send methods build the same layout: command code, LED number as a ushort, then
      // one data byte. Each is queued under a key unique to its message type and LED number.
      var msg = TxMessage.Allocate(19);
      msg.AddByte((byte)ValdaRio.MessageCodes.USB_MONO_LED_EXTENDED_CMD_SET_MONO_LED);
      msg.AddUShort((ushort)m_num);
      msg.AddByte(ledValue);
      msg.End();
      m_tile.QueueForSend($"SetMonoLedValue{m_num}", msg, false);
    }

    protected void SendMainBrightnessToTile(byte brightness)
    {
      var msg = TxMessage.Allocate(19);
      msg.AddByte((byte)ValdaRio.MessageCodes.USB_MONO_LED_EXTENDED_CMD_SET_MONO_LED_MAIN_LEVEL);
      msg.AddUShort((ushort)m_num);
      msg.AddByte(brightness);
      msg.End();
      m_tile.QueueForSend($"SetMonoLedMainLevel{m_num}", msg, false);
    }

    protected void SendAltBrightnessToTile(byte brightness)
    {
      var msg = TxMessage.Allocate(19);
      msg.AddByte((byte)ValdaRio.MessageCodes.USB_MONO_LED_EXTENDED_CMD_SET_MONO_LED_ALT_LEVEL);
      msg.AddUShort((ushort)m_num);
      msg.AddByte(brightness);
      msg.End();
      m_tile.QueueForSend($"SetMonoLedAltLevel{m_num}", msg, false);
    }

    public override void Resend()
    {
      lock (m_lockObject)
      {
        UpdateAllTileData(true);
      }
    }

    protected override void SendLedStatus(bool forceSend = false)
    {
      UpdateAllTileData(forceSend);
    }

    public override bool SupportsVariableBrightness => true;

    protected override void SendMainBrightness(bool forceSend = false)
    {
      UpdateAllTileData(forceSend);
    }

    protected override void SendAltBrightness(bool forceSend = false)
    {
      UpdateAllTileData(forceSend);
    }

    protected override void SendBacklightState(bool forceSend = false)
    {
      UpdateAllTileData(forceSend);
    }

    private void UpdateAllTileData(bool forceSend)
    {
      byte mainBrightness, altBrightness, ledValue;
      if (DisplayAsBacklit)
      {
        mainBrightness = s_backlitMonoLedValue;
        altBrightness = s_backlitMonoLedValue;
        ledValue = (byte)TileLedState.TileLedOn;
      }
      else
      {
        var status = LedStatus;
        mainBrightness = GetMonoLedValue(MainBrightnessPercentage);
        altBrightness = GetMonoLedValue(AltBrightnessPercentage);
        // Soaking is shown as a steady On at one fifth of each level. For example, main 100% gives
        // 255, then 51. Alt 50% gives 127, then 25.4, then 25.
        if (status == LedStatus.Soaking)
        {
          mainBrightness = (byte)(mainBrightness * c_altLedFactor);
          altBrightness = (byte)(altBrightness * c_altLedFactor);
          status = LedStatus.On;
        }
        ledValue = GetTileLedValueFromLedStatus(status);
      }
      
      // The three values are compared with the last ones sent. Main and alt levels are queued
      // before the LED value.
      if (mainBrightness != m_previousMainBrightness || forceSend)
      {
        m_previousMainBrightness = mainBrightness;
        SendMainBrightnessToTile(mainBrightness);
      }
      
      if (altBrightness != m_previousAltBrightness || forceSend)
      {
        m_previousAltBrightness = altBrightness;
        SendAltBrightnessToTile(altBrightness);
      }
      
      if (ledValue != m_previousMonoLedValue || forceSend)
      {
        m_previousMonoLedValue = ledValue;
        SendLedValueToTile(ledValue);
      }
    }

    public override string ToString()
    {
      return $"Monoled {m_num} State {LedStatus}, Main percentage {MainBrightnessPercentage}, " +
             $"Alt percentage {AltBrightnessPercentage} Backlit {DisplayAsBacklit}";
    }
  }
}
