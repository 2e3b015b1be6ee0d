namespace AudioEngine
{
  /// <summary>
  /// A package consists of temperature, supply voltage, transmit power, receive power readings.
  /// </summary>
  internal class PackageList
  {
    #region Private Member Variables

    /// <summary>
    /// If module SFP present. True on yes.
    /// </summary>
    private bool sfpPresent = false;

    /// <summary>
    /// The RX power reading.
    /// </summary>
    private float rxPwr = 0;

    /// <summary>
    /// The TX power reading.
    /// </summary>
    private float txPwr = 0;

    /// <summary>
    /// The temperature reading.
    /// </summary>
    private float temp = 0;

    /// <summary>
    /// The supply voltage reading.
    /// </summary>
    private float vcc = 0;

    #endregion

    public PackageList()
    {
    }

    #region Public Methods and Properties

    /// <summary>
    /// Gets or sets whether an SFP module is present.
    /// </summary>
    public bool SfpPresent
    {
      get
      {
        return sfpPresent;
      }

      // Setting this does not clear the other readings. A caller that clears presence should also
      // decide what the stored readings mean.
      set
      {
        sfpPresent = value;
      }
    }

    /// <summary>
    /// Gets or sets the RX power reading.
    /// </summary>
    public float RxPwr
    {
      get
      {
        return rxPwr;
      }

      set
      {
        rxPwr = value;
      }
    }

    /// <summary>
    /// Gets or sets the TX power reading.
    /// </summary>
    public float TxPwr
    {
      get
      {
        return txPwr;
      }

      set
      {
        txPwr = value;
      }
    }

    /// <summary>
    /// Gets or sets the temperature reading.
    /// </summary>
    public float Temp
    {
      get
      {
        return temp;
      }

      set
      {
        temp = value;
      }
    }

    /// <summary>
    /// Gets or sets the supply voltage reading.
    /// </summary>
    public float Vcc
    {
      get
      {
        return vcc;
      }

      set
      {
        vcc = value;
      }
    }

    #endregion
  }
}
