/*
 * Mirrors the settings of one envelope flanger to the audio engine. Each setter stores its value
 * under m_lock and sends it with its own message type, ResendMessages sends every value in one
 * state message, and Check reads them back. Most parameters are doubles, and the two
 * volume-detector coefficients are floats, so each kind goes through the matching send and check
 * helper.
 */
namespace PRIRORA.AudioEngineLib
{
  using PRIRORA.NetworkTypes;

  /// <summary>
  /// Interface to Flanger DSP component of type FlangerEnvelopeIO (AlviraIO)
  /// </summary>
  public sealed class FlangerEnvelopeProcess : MonoProcessBlock, IInOutProcess
  {
    public FlangerEnvelopeProcess(ISendsToConnections connections, int flangerEnvelopeNum) :
        base(connections, flangerEnvelopeNum, (int)AudioMessageTypes.FlangerEnvelopeSetState, FixedRoutes.FLANGER_ENVELOPE_START_SLOT)
    {
      Init();
    }

    /// <summary>
    /// Loads defaults locally without sending: a silent input, processing off, and every parameter
    /// and coefficient at zero.
    /// </summary>
    public override void Init()
    {
      m_inputRoute = FixedRoutes.SILENCE;
      m_inState = false;
      m_mix = 0.0;
      m_lfoDepth = 0.0;
      m_threshold = 0.0;
      m_feedback = 0.0;
      m_sensitivity = 0.0;
      m_volDetectHpCoeff = 0.0f;
      m_volDetectCoeff = 0.0f;
    }

    /// <summary>
    /// Writes five doubles after the route and then the two float coefficients; this order and
    /// these types fix the layout of the state message.
    /// </summary>
    public override void ResendMessages(ISendsToConnections connectionsForResend)
    {
      lock (m_lock)
      {
        TxMessage txMessage = TxMessage.Allocate((int)AudioMessageTypes.FlangerEnvelopeSetStateResponse, 128);
        txMessage.AddInt(Num);
        txMessage.AddBool(m_used);
        txMessage.AddBool(m_inState);
        txMessage.AddInt(m_inputRoute);
        txMessage.AddDouble(m_mix);
        txMessage.AddDouble(m_lfoDepth);
        txMessage.AddDouble(m_threshold);
        txMessage.AddDouble(m_feedback);
        txMessage.AddDouble(m_sensitivity);
        txMessage.AddFloat(m_volDetectHpCoeff);
        txMessage.AddFloat(m_volDetectCoeff);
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
          SendBoolMessage((int)AudioMessageTypes.FlangerEnvelopeSetInState, m_inState);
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
          SendDoubleMessage((int)AudioMessageTypes.FlangerEnvelopeSetMix, m_mix);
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
          SendDoubleMessage((int)AudioMessageTypes.FlangerEnvelopeSetLfoDepth, m_lfoDepth);
        }
      }
    }

    /// <summary>
    /// Each setter stores the value and sends it while holding m_lock, so concurrent calls cannot
    /// leave the stored value and the last message out of step.
    /// </summary>
    public double Threshold
    {
      set
      {
        lock (m_lock)
        {
          m_threshold = value;
          SendDoubleMessage((int)AudioMessageTypes.FlangerEnvelopeSetThreshold, m_threshold);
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
          SendDoubleMessage((int)AudioMessageTypes.FlangerEnvelopeSetFeedback, m_feedback);
        }
      }
    }

    public double Sensitivity
    {
      set
      {
        lock (m_lock)
        {
          m_sensitivity = value;
          SendDoubleMessage((int)AudioMessageTypes.FlangerEnvelopeSetSensitivity, m_sensitivity);
        }
      }
    }

    /// <summary>
    /// Float rather than double, so it uses SendFloatMessage and CheckFloat.
    /// </summary>
    public float VolDetectHpCoeff
    {
      set
      {
        lock (m_lock)
        {
          m_volDetectHpCoeff = value;
          SendFloatMessage((int)AudioMessageTypes.FlangerEnvelopeSetVolDetectHpCoeff, m_volDetectHpCoeff);
        }
      }
    }

    public float VolDetectCoeff
    {
      set
      {
        lock (m_lock)
        {
          m_volDetectCoeff = value;
          SendFloatMessage((int)AudioMessageTypes.FlangerEnvelopeSetVolDetectCoeff, m_volDetectCoeff);
        }
      }
    }

    /// <summary>
    /// Reads each value back in the same order as the fields and stops at the first mismatch,
    /// returning false.
    /// </summary>
    public override bool Check(Connection connection)
    {
      bool ok = CheckInt(connection, (int)AudioMessageTypes.FlangerEnvelopeGetInputRoute, "envelope flanger input route", m_inputRoute) &&
           CheckBool(connection, (int)AudioMessageTypes.FlangerEnvelopeUsed, "envelope flanger used", m_used) &&
           CheckBool(connection, (int)AudioMessageTypes.FlangerEnvelopeGetInState, "envelope flanger inState", m_inState) &&
           CheckDouble(connection, (int)AudioMessageTypes.FlangerEnvelopeGetMix, "envelope flanger mix", m_mix) &&
           CheckDouble(connection, (int)AudioMessageTypes.FlangerEnvelopeGetLfoDepth, "envelope flanger LFODepth", m_lfoDepth) &&
           CheckDouble(connection, (int)AudioMessageTypes.FlangerEnvelopeGetThreshold, "envelope flanger threshold", m_threshold) &&
           CheckDouble(connection, (int)AudioMessageTypes.FlangerEnvelopeGetFeedback, "envelope flanger feedback", m_feedback) &&
           CheckDouble(connection, (int)AudioMessageTypes.FlangerEnvelopeGetSensitivity, "envelope flanger sensitivity", m_sensitivity) &&
           CheckFloat(connection, (int)AudioMessageTypes.FlangerEnvelopeGetVolDetectHpCoeff, "envelope flanger volDetectHpCoeff", m_volDetectHpCoeff) &&
           CheckFloat(connection, (int)AudioMessageTypes.FlangerEnvelopeGetVolDetectCoeff, "envelope flanger volDetectCoeff", m_volDetectCoeff);

      return ok;
    }

    // Module state information
    //
    private bool m_inState;
    /// <summary>
    /// Values as last set through the properties or Init; ResendMessages and Check read them.
    /// </summary>
    private double m_mix;
    private double m_lfoDepth;
    private double m_threshold;
    private double m_feedback;
    private double m_sensitivity;
    private float m_volDetectHpCoeff;
    private float m_volDetectCoeff;
  }
}
