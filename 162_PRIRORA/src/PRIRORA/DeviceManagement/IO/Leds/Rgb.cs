/*
 * Holds red, green and blue bytes and recomputes a 16-bit code whenever any channel changes, so
 * GetBitValue always reflects the current channels.
 */
namespace PRIRORA.DeviceManagement.IO.Leds
{
  public class Rgb
  {
    public const ushort Off = 0xF000;
    private byte m_red;
    private byte m_green;
    private byte m_blue;
    private ushort m_foo;

    public Rgb(byte red, byte green, byte blue)
    {
      m_red = red;
      m_green = green;
      m_blue = blue;

      CalculateCode();
    }

    public byte Red
    {
      get => m_red;
      set
      {
        m_red = value;
        CalculateCode();
      }
    }

    public byte Green
    {
      get => m_green;
      set
      {
        m_green = value;
        CalculateCode();
      }
    }

    public byte Blue
    {
      get => m_blue;
      set
      {
        m_blue = value;
        CalculateCode();
      }
    }

    private void CalculateCode()
    {
      // Keeps only the low 4 bits of each channel, with the top nibble set: blue in bits 8–11,
      // green in bits 4–7, red in bits 0–3. For example, red 0x1F, green 0x02 and blue 0x30 give
      // 0xF02F, and all channels zero give the Off value.
      m_foo = (ushort)(0xF000 | ((m_blue & 0x0f) << 8) | ((m_green & 0x0f) << 4) | ((m_red & 0x0f)));
    }

    public ushort GetBitValue() => m_foo;
  }
}
