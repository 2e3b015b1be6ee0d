/*
 * Mirrors the state of one multi-band dynamic EQ in the audio engine and keeps the two in step.
 * Each setter stores its value under m_lock and then sends it with the matching set code.
 * ResendMessages packs the whole state into one message, and Check reads each value back with the
 * get codes and compares it. Subclasses supply the band count, meter type, output slots and all
 * message codes through the constructor, which builds the band list and meter ids before it calls
 * Init. The main input feeds the signal and, unless an external key is chosen, the sidechain too,
 * so route changes and the external-key flag are handled together.
 */
using AudioEngine;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioEngineLib
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Interface to DynamicEq DSP component (AlviraIO)
  /// </summary>
  public abstract class DynamicEqProcess : MeteredProcessBlock, IInOutProcess, IGraphableProcessBlock
  {
    /// <summary>
    /// Number of input legs == 2 for Stereo
    /// </summary>
    public const int TotalNumInputLegs = 2;

    /// <summary>
    /// Number of output legs = 2
    /// </summary>
    public const int TotalNumOutputLegs = 2;

    /// <summary>
    /// One gain-reduction meter per band; these come first in each instance's block of meters.
    /// </summary>
    private static int NumGainReductionMeters(int numBands)
    {
      return numBands;
    }

    /// <summary>
    /// Six graph values per band, placed after the gain-reduction meters in the same block.
    /// </summary>
    private static int NumGraphValues(int numBands)
    {
      return 6 * numBands;
    }

    /// <summary>
    /// Size of one instance's meter block; for example 4 bands give 4 + 24 = 28 entries.
    /// </summary>
    private static int NumMetersPerDeq(int numBands)
    {
      return NumGainReductionMeters(numBands) + NumGraphValues(numBands);
    }

    /// <summary>
    /// Builds only the gain-reduction meter ids, at the start of this instance's block so that
    /// instances do not overlap; for example 4 bands and deqNum 2 start at 2 * 28 = 56 and give ids
    /// 56 to 59.
    /// </summary>
    private static List<MeterID> CreateMeterIds(int meterType, int deqNum, int numBands)
    {
      List<MeterID> flatList = new List<MeterID>();

      int bitmapStart = deqNum * NumMetersPerDeq(numBands);
      for (int i = 0; i < numBands; ++i)
      {
        flatList.Add(new MeterID(meterType, bitmapStart + i));
      }

      return flatList;
    }

    /// <summary>
    /// Builds one graph id per band, each pointing at six values inside a meter block of pointSize
    /// entries.
    /// </summary>
    private static List<MeterGraphID> CreateMeterGraphIds(int meterType, int deqNum, int numBands)
    {
      List<MeterGraphID> graphList = new List<MeterGraphID>();

      int pointSize = NumMetersPerDeq(numBands);
      // Graph values start right after the gain-reduction meters, so for 4 bands the band offsets
      // come out as 4, 10, 16 and 22.
      int offset = NumGainReductionMeters(numBands);

      for (int i = 0; i < numBands; ++i)
      {
        graphList.Add(new MeterGraphID(meterType, deqNum, pointSize, offset, new int?(6)));
        offset += 6;
      }

      return graphList;
    }

    /// <summary>
    /// Built once in the constructor, with one entry per band.
    /// </summary>
    public IReadOnlyList<MeterGraphID> MeterGraphIDList
    {
      get => m_meterGraphIdList;
    }

    public enum EqType
    {
        Bell=0,
        LowShelf=1,
        HighShelf=2
    };

    /// <summary>
    /// Fixed after construction, because m_bands is only filled in the constructor.
    /// </summary>
    public int NumBands
    {
      get { return m_bands.Count; }
    }

    /// <summary>
    /// Resets the module state and every band to its defaults without sending anything. Both routes
    /// go to silence, so the active sidechain route is silence as well. The method is sealed, so
    /// the constructor's call to Init always runs this code.
    /// </summary>
    public sealed override void Init()
    {
      m_inState = false;
      m_mainInputRoute = FixedRoutes.SILENCE;
      m_scInputRoute = FixedRoutes.SILENCE;
      m_scListen = 0;
      m_useExternalKey = false;
      foreach (var band in m_bands)
      {
        band.InitDefaults();
      }
    }

    /// <summary>
    /// Packs the full state into one message: the header fields, then ten values per band in
    /// m_bands order, so the payload length depends on NumBands. The message goes to the
    /// connections passed in, not to the ones held by the block.
    /// </summary>
    public override void ResendMessages(ISendsToConnections connectionsForResend)
    {
      lock (m_lock)
      {
        TxMessage txMessage = TxMessage.Allocate(m_initMsgCode, 178);
        txMessage.AddInt(Num);
        txMessage.AddBool(m_used);
        txMessage.AddBool(m_inState);
        txMessage.AddInt(m_mainInputRoute);
        // The active sidechain route is sent, so while no external key is used this repeats the
        // main route.
        txMessage.AddInt(GetActiveScInputRoute());
        txMessage.AddInt(m_scListen);

        foreach (var band in m_bands)
        {
          txMessage.AddInt(band.Type);
          txMessage.AddFloat(band.W0);
          txMessage.AddFloat(band.Q);
          txMessage.AddFloat(band.Threshold);
          txMessage.AddFloat(band.Slope);
          txMessage.AddFloat(band.Attack);
          txMessage.AddFloat(band.Release);
          txMessage.AddFloat(band.GainRangeDb);
          txMessage.AddFloat(band.StaticGainDb);
          txMessage.AddInt((int)(band.TriggerMode));
        }

        connectionsForResend.SendMessage(txMessage, false);
      }
    }

    public override void SetInputRoute(int input, int route)
    {
      lock (m_lock)
      {
        // Input 0 is the main route and input 1 is the sidechain; any other input is ignored.
        if (input == 0)
        {
          // Regular route input processing
          //
          m_mainInputRoute = route;
          SendIntIntMessage(m_inputRouteMsgCodes.Set, 0, m_mainInputRoute);
          // Without an external key the sidechain follows the main route, so it is sent again
          // whenever the main route changes.
          if (!m_useExternalKey)
            SendScInputRoute();
        }
        else if (input == 1)
        {
          // Sidechain route input processing
          //
          m_scInputRoute = route;
          // A stored sidechain route reaches the engine only while the external key is on;
          // otherwise it is sent once UseExternalKey is set.
          if (m_useExternalKey)
            SendScInputRoute();
        }
      }
    }

    /// <summary>
    /// Returns the stored route, not the active one, so input 1 gives m_scInputRoute even while the
    /// main route feeds the sidechain; any other input gives silence.
    /// </summary>
    public override int GetInputRoute(int input)
    {
      int returnRoute = FixedRoutes.SILENCE;

      lock (m_lock)
      {
        if (input == 0)
        {
          returnRoute = m_mainInputRoute; // Regular route input
        }
        else if (input == 1)
        {
          returnRoute = m_scInputRoute; // Sidechain route input
        }
      }

      return returnRoute;
    }

    /// <summary>
    /// Output 0 maps to m_outputStartSlot + Num and every other value maps to the sidechain range;
    /// for example a start slot of 100 and Num 3 give slot 103.
    /// </summary>
    public override int GetOutputSlot(int output)
    {
      return (output == 0 ? m_outputStartSlot : m_scOutputStartSlot) + Num;
    }

    /// <summary>
    /// Callers already hold m_lock, and C# locks are re-entrant for the same thread, so taking the
    /// lock again here does not block.
    /// </summary>
    private void SendScInputRoute()
    {
      lock (m_lock)
      {
        SendIntIntMessage(m_inputRouteMsgCodes.Set, 1, GetActiveScInputRoute());
      }
    }

    /// <summary>
    /// Selects the route that actually drives the sidechain: the stored sidechain route when the
    /// external key is on, otherwise the main route.
    /// </summary>
    private int GetActiveScInputRoute()
    {
      return m_useExternalKey ? m_scInputRoute : m_mainInputRoute;
    }

    public bool InState
    {
      set
      {
        lock (m_lock)
        {
          m_inState = value;
          SendBoolMessage(m_inStateMsgCodes.Set, m_inState);
        }
      }
    }

    public int ScListen
    {
      set
      {
        lock (m_lock)
        {
          m_scListen = value;
          SendIntMessage(m_scListenMsgCodes.Set, m_scListen);
        }
      }
    }

    /// <summary>
    /// Changing the flag only sends the sidechain route again, which now resolves to the other
    /// stored route.
    /// </summary>
    public bool UseExternalKey
    {
      set
      {
        lock (m_lock)
        {
          m_useExternalKey = value;
          SendScInputRoute();
        }
      }
    }

    /// <summary>
    /// The band argument indexes m_bands; an index outside 0 to NumBands - 1 throws from the list
    /// indexer before any message is sent, and the same holds for every per-band setter below.
    /// </summary>
    public void SetType(int band, EqType type)
    {
      lock (m_lock)
      {
        m_bands[band].Type = (int)type;
        SendIntIntMessage(m_eqTypeMsgCodes.Set, band, (int)type);
      }
    }

    public void SetW0(int band, float w0)
    {
      lock (m_lock)
      {
        m_bands[band].W0 = w0;
        SendIntFloatMessage(m_freqMsgCodes.Set, band, w0);
      }
    }

    public void SetQ(int band, float q)
    {
      lock (m_lock)
      {
        m_bands[band].Q = q;
        SendIntFloatMessage(m_qMsgCodes.Set, band, q);
      }
    }

    public void SetGainRangeDb(int band, float gainRangeDb)
    {
      lock (m_lock)
      {
        m_bands[band].GainRangeDb = gainRangeDb;
        SendIntFloatMessage(m_gainRangeMsgCodes.Set, band, gainRangeDb);
      }
    }

    public void SetStaticGainDb(int band, float staticGainDb)
    {
      lock (m_lock)
      {
        m_bands[band].StaticGainDb = staticGainDb;
        SendIntFloatMessage(m_staticGainMsgCodes.Set, band, staticGainDb);
      }
    }

    public void SetThreshold(int band, float threshold)
    {
      lock (m_lock)
      {
        m_bands[band].Threshold = threshold;
        SendIntFloatMessage(m_threshMsgCodes.Set, band, threshold);
      }
    }

    public void SetSlope(int band, float slope)
    {
      lock (m_lock)
      {
        m_bands[band].Slope = slope;
        SendIntFloatMessage(m_slopeMsgCodes.Set, band, slope);
      }
    }

    public void SetAttack(int band, float attack)
    {
      lock (m_lock)
      {
        m_bands[band].Attack = attack;
        SendIntFloatMessage(m_attackMsgCodes.Set, band, attack);
      }
    }

    public void SetRelease(int band, float release)
    {
      lock (m_lock)
      {
        m_bands[band].Release = release;
        SendIntFloatMessage(m_releaseMsgCodes.Set, band, release);
      }
    }

    public void SetTriggerMode(int band, DynamicEqTriggerMode mode)
    {
      lock (m_lock)
      {
        m_bands[band].TriggerMode = mode;
        SendIntIntMessage(m_triggerModeMsgCodes.Set, band, (int)mode);
      }
    }

    /// <summary>
    /// Compares each engine value with this copy, module fields first and then each band in order.
    /// The &amp;&amp; chains stop at the first mismatch, so once a value fails, later bands are not
    /// queried. Labels start with the band count, for example "4-band Dynamic EQ used".
    /// </summary>
    public override bool Check(Connection connection)
    {
      string namePtr = NumBands.ToString() + "-band Dynamic EQ ";

      // The sidechain check expects the active route, which matches what SendScInputRoute and
      // ResendMessages send.
      bool isDeqCommandOk =
          CheckBool(connection, m_usedMsgCodes.Get, namePtr + "used", m_used) &&
          CheckBool(connection, m_inStateMsgCodes.Get, namePtr + "inState", m_inState) &&
          CheckSIntIntInt(connection, m_inputRouteMsgCodes.Get, namePtr + "inputRoute", 0, 0, m_mainInputRoute) &&
          CheckSIntIntInt(connection, m_inputRouteMsgCodes.Get, namePtr + "scInputRoute", 1, 1, GetActiveScInputRoute()) &&
          CheckInt(connection, m_scListenMsgCodes.Get, namePtr + "scListen", m_scListen);

      for (int band = 0; band < NumBands; band++)
      {
        // Keeps the false result from earlier bands because of the leading isDeqCommandOk &&.
        isDeqCommandOk = isDeqCommandOk &&
          CheckSIntIntInt(connection, m_eqTypeMsgCodes.Get, namePtr + "type", band, band, m_bands[band].Type) &&
          CheckSIntIntFloat(connection, m_freqMsgCodes.Get, namePtr + "w0", band, band, m_bands[band].W0) &&
          CheckSIntIntFloat(connection, m_qMsgCodes.Get, namePtr + "Q", band, band, m_bands[band].Q) &&
          CheckSIntIntFloat(connection, m_gainRangeMsgCodes.Get, namePtr + "gain range", band, band, m_bands[band].GainRangeDb) &&
          CheckSIntIntFloat(connection, m_staticGainMsgCodes.Get, namePtr + "static gain", band, band, m_bands[band].StaticGainDb) &&
          CheckSIntIntFloat(connection, m_threshMsgCodes.Get, namePtr + "threshold", band, band, m_bands[band].Threshold) &&
          CheckSIntIntFloat(connection, m_slopeMsgCodes.Get, namePtr + "slope", band, band, m_bands[band].Slope) &&
          CheckSIntIntFloat(connection, m_attackMsgCodes.Get, namePtr + "attack", band, band, m_bands[band].Attack) &&
          CheckSIntIntFloat(connection, m_releaseMsgCodes.Get, namePtr + "release", band, band, m_bands[band].Release) &&
          CheckSIntIntInt(connection, m_triggerModeMsgCodes.Get, namePtr + "trigger mode", band, band, (int)m_bands[band].TriggerMode);
      }
      return isDeqCommandOk;
    }

    /// <summary>
    /// Pairs the get code, which Check uses to read a value back, with the set code, which the
    /// setters use to send it.
    /// </summary>
    protected struct MsgCodes
    {
      private readonly int m_get;
      private readonly int m_set;

      public MsgCodes(int @get, int @set)
      {
        m_get = @get;
        m_set = @set;
      }

      public int Get => m_get;

      public int Set => m_set;
    }

    /// <summary>
    /// Meter ids are passed to the base constructor, so they are built from the arguments alone
    /// before any field here is set.
    /// </summary>
    protected DynamicEqProcess(ISendsToConnections connections, int deqNum, int meterType, int numBands,
        int outputStartSlot, int scOutputStartSlot, int initMsgCode,
        MsgCodes usedMsgCodes, MsgCodes inStateMsgCodes, MsgCodes inputRouteMsgCodes, MsgCodes scListenMsgCodes,
        MsgCodes freqMsgCodes, MsgCodes qMsgCodes, MsgCodes threshMsgCodes,
        MsgCodes slopeMsgCodes, MsgCodes attackMsgCodes, MsgCodes releaseMsgCodes,
        MsgCodes gainRangeMsgCodes, MsgCodes staticGainMsgCodes, MsgCodes eqTypeMsgCodes,
        MsgCodes triggerModeMsgCodes) : base(
          connections,
          deqNum,
          CreateMeterIds(meterType, deqNum, numBands)
        )
    {
      m_meterGraphIdList = CreateMeterGraphIds(meterType, deqNum, numBands);

      // The bands must exist before Init runs, because Init applies defaults by looping over
      // m_bands.
      for (int i = 0; i < numBands; i++)
      {
        m_bands.Add(new DynamicEqParams());
      }

      m_outputStartSlot = outputStartSlot;
      m_scOutputStartSlot = scOutputStartSlot;

      m_initMsgCode = initMsgCode;
      m_usedMsgCodes = usedMsgCodes;
      m_inStateMsgCodes = inStateMsgCodes;
      m_inputRouteMsgCodes = inputRouteMsgCodes;
      m_scListenMsgCodes = scListenMsgCodes;
      m_freqMsgCodes = freqMsgCodes;
      m_qMsgCodes = qMsgCodes;
      m_threshMsgCodes = threshMsgCodes;
      m_slopeMsgCodes = slopeMsgCodes;
      m_attackMsgCodes = attackMsgCodes;
      m_releaseMsgCodes = releaseMsgCodes;
      m_gainRangeMsgCodes = gainRangeMsgCodes;
      m_staticGainMsgCodes = staticGainMsgCodes;
      m_eqTypeMsgCodes = eqTypeMsgCodes;
      m_triggerModeMsgCodes = triggerModeMsgCodes;

      Init();
    }

    public override int NumInputs => TotalNumInputLegs;

    public override int NumOutputs => TotalNumOutputLegs;

    #region Message codes
    /// <summary>
    /// Message code of the full-state message built by ResendMessages.
    /// </summary>
    private readonly int m_initMsgCode;

    private readonly MsgCodes m_usedMsgCodes;
    private readonly MsgCodes m_inStateMsgCodes;
    private readonly MsgCodes m_inputRouteMsgCodes;
    private readonly MsgCodes m_scListenMsgCodes;
    private readonly MsgCodes m_freqMsgCodes;
    private readonly MsgCodes m_qMsgCodes;
    private readonly MsgCodes m_threshMsgCodes;
    private readonly MsgCodes m_slopeMsgCodes;
    private readonly MsgCodes m_attackMsgCodes;
    private readonly MsgCodes m_releaseMsgCodes;
    private readonly MsgCodes m_gainRangeMsgCodes;
    private readonly MsgCodes m_staticGainMsgCodes;
    private readonly MsgCodes m_eqTypeMsgCodes;
    private readonly MsgCodes m_triggerModeMsgCodes;

    /// <summary>
    /// Base slots that GetOutputSlot adds to Num for the main and sidechain outputs.
    /// </summary>
    private readonly int m_outputStartSlot;
    private readonly int m_scOutputStartSlot;

    #endregion Message codes

    // Module state information
    //
    private bool m_inState;
    private int m_mainInputRoute;
    /// <summary>
    /// Sidechain route as last set; it reaches the engine only while m_useExternalKey is true.
    /// </summary>
    private int m_scInputRoute;
    private int m_scListen;
    private bool m_useExternalKey;

    /// <summary>
    /// Holds one parameter set per band; the list order gives the band index used by the setters,
    /// ResendMessages and Check.
    /// </summary>
    private readonly List<DynamicEqParams> m_bands = new List<DynamicEqParams>();

    private const int ValuesPerBand = 6;

    // Display
    //
    private readonly IReadOnlyList<MeterGraphID> m_meterGraphIdList;
  }
}
