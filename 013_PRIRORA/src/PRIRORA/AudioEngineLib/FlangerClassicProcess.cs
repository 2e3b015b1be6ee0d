/*
 * Mirrors the settings of one classic flanger to the audio engine. Each setter stores its value
 * under m_lock and sends it with its own message type, ResendMessages sends the full state in one
 * message, and Check reads values back and compares them. Init sets the defaults, and the
 * constructor calls it after the base block is set up with the instance number, the set-state type
 * and the start slot.
 */
namespace PRIRORA.AudioEngineLib
{
  /// <summary>
  /// Interface to Flanger DSP component of type FlangerClassicIO (AlviraIO)
  /// </summary>
  public sealed class FlangerClassicProcess : MonoProcessBlock, IInOutProcess
  {
    public FlangerClassicProcess(ISendsToConnections connections, int flangerClassicNum) :
        base(connections, flangerClassicNum, (int)AudioMessageTypes.FlangerClassicSetState, FixedRoutes.FLANGER_CLASSIC_START_SLOT)
    {
      Init();
    }

    /// <summary>
    /// Loads defaults without sending: a silent input, processing off and every parameter at zero.
    /// </summary>
    public override void Init()
    {
      m_inputRoute = FixedRoutes.SILENCE;
      m_inState = false;
      m_mix = 0.0;
      m_feedback = 0.0;
      m_lfoDelta = 0.0f;
      m_lfoDepth = 0.0;
      m_curve = 0;
    }

    /// <summary>
    /// The LFO delta is a float placed between the double feedback and the double depth, and the
    /// curve comes last as an int; the order and types here fix the message layout.
    /// </summary>
    public override void ResendMessages(ISendsToConnections connectionsForResend)
    {
      lock (m_lock)
      {
        TxMessage txMessage = TxMessage.Allocate((int)AudioMessageTypes.FlangerClassicSetStateResponse, 128);
        txMessage.AddInt(Num);
        txMessage.AddBool(m_used);
        txMessage.AddBool(m_inState);
        txMessage.AddInt(m_inputRoute);
        txMessage.AddDouble(m_mix);
        txMessage.AddDouble(m_feedback);
        txMessage.AddFloat(m_lfoDelta);
        txMessage.AddDouble(m_lfoDepth);
        txMessage.AddInt(m_curve);
        connectionsForResend.SendMessage(txMessage, false);
      }
    }

    public bool InState
    {
      set
      {
        lock (m_lock)
        {
          m_inState = value;
          SendBoolMessage((int)AudioMessageTypes.FlangerClassicSetInState, m_inState);
        }
      }
    }

    public double Mix
    {
      set
      {
        lock (m_lock)
        {
          m_mix = value;
          SendDoubleMessage((int)AudioMessageTypes.FlangerClassicSetMix, m_mix);
        }
      }
    }

    public double Feedback
    {
      set
      {
        lock (m_lock)
        {
          m_feedback = value;
          SendDoubleMessage((int)AudioMessageTypes.FlangerClassicSetFeedback, m_feedback);
        }
      }
    }

    /// <summary>
    /// Stored as a float while the neighbouring LFO depth is a double, so it is sent with the float
    /// message and checked with CheckFloat.
    /// </summary>
    public float LfoDelta
    {
      set
      {
        lock (m_lock)
        {
          m_lfoDelta = value;
          SendFloatMessage((int)AudioMessageTypes.FlangerClassicSetLfoDelta, m_lfoDelta);
        }
      }
    }

    public double LfoDepth
    {
      set
      {
        lock (m_lock)
        {
          m_lfoDepth = value;
          SendDoubleMessage((int)AudioMessageTypes.FlangerClassicSetLfoDepth, m_lfoDepth);
        }
      }
    }

    /// <summary>
    /// Sent as a plain integer with no range check here.
    /// </summary>
    public int Curve
    {
      set
      {
        lock (m_lock)
        {
          m_curve = value;
          SendIntMessage((int)AudioMessageTypes.FlangerClassicSetCurve, m_curve);
        }
      }
    }

    /// <summary>
    /// Reads each setting back in turn and stops at the first value that differs from the stored
    /// copy.
    /// </summary>
    public override bool Check(Connection connection)
    {
      bool ok = CheckInt(connection, (int)AudioMessageTypes.FlangerClassicGetInputRoute, "classic flanger input route", m_inputRoute) &&
          CheckBool(connection, (int)AudioMessageTypes.FlangerClassicUsed, "classic flanger used", m_used) &&
          CheckBool(connection, (int)AudioMessageTypes.FlangerClassicGetInState, "classic flanger inState", m_inState) &&
          CheckDouble(connection, (int)AudioMessageTypes.FlangerClassicGetMix, "classic flanger mix", m_mix) &&
          CheckDouble(connection, (int)AudioMessageTypes.FlangerClassicGetFeedback, "classic flanger feedback", m_feedback) &&
          CheckFloat(connection, (int)AudioMessageTypes.FlangerClassicGetLfoDelta, "classic flanger LFODelta", m_lfoDelta) &&
          CheckDouble(connection, (int)AudioMessageTypes.FlangerClassicGetLfoDepth, "classic flanger LFODepth", m_lfoDepth) &&
          CheckInt(connection, (int)AudioMessageTypes.FlangerClassicGetCurve, "classic flanger curve", m_curve);
      return ok;
    }

    // Module state information
    //
    private bool m_inState;
    /// <summary>
    /// Values as last set; ResendMessages and Check read them.
    /// </summary>
    private double m_mix;
    private double m_feedback;
    private float m_lfoDelta;
    private double m_lfoDepth;
    private int m_curve;
  }
}
