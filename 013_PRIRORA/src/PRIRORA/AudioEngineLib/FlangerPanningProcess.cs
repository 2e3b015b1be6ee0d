/*
 * Mirrors the settings of one panning flanger to the audio engine. Unlike the other flangers it is
 * built on a stereo block with two input routes, index 0 and index 1, which Check labels left and
 * right. Each setter stores its value under m_lock and sends it, ResendMessages sends the full
 * state in one message, and Check compares engine values with the stored copy.
 */
namespace PRIRORA.AudioEngineLib
{
  /// <summary>
  /// Interface to Flanger DSP component of type FlangerPanningIO (AlviraIO)
  /// </summary>
  public sealed class FlangerPanningProcess : StereoProcessBlock, IInOutProcess
  {
    public FlangerPanningProcess(ISendsToConnections connections, int flangerPanningNum) :
        base(connections, flangerPanningNum, (int)AudioMessageTypes.FlangerPanningSetState, FixedRoutes.FLANGER_PANNING_START_SLOT)
    {
      Init();
    }

    /// <summary>
    /// Both input routes are reset to silence, processing goes off and every parameter goes to
    /// zero; nothing is sent.
    /// </summary>
    public override void Init()
    {
      m_inputRoute[0] = FixedRoutes.SILENCE;
      m_inputRoute[1] = FixedRoutes.SILENCE;
      m_inState = false;
      m_mix = 0.0;
      m_feedback = 0.0;
      m_lfoDepth = 0.0;
      m_lfoDepthPanning = 0.0;
      m_lfoDelta = 0.0f;
      m_lfoDeltaPanning = 0.0f;
    }

    /// <summary>
    /// Writes both routes, left then right, followed by four doubles and two floats; this order
    /// fixes the message layout.
    /// </summary>
    public override void ResendMessages(ISendsToConnections connectionsForResend)
    {
      lock (m_lock)
      {
        TxMessage txMessage = TxMessage.Allocate((int)AudioMessageTypes.FlangerPanningSetStateResponse, 128);
        txMessage.AddInt(Num);
        txMessage.AddBool(m_used);
        txMessage.AddBool(m_inState);
        txMessage.AddInt(m_inputRoute[0]);
        txMessage.AddInt(m_inputRoute[1]);
        txMessage.AddDouble(m_mix);
        txMessage.AddDouble(m_feedback);
        txMessage.AddDouble(m_lfoDepth);
        txMessage.AddDouble(m_lfoDepthPanning);
        txMessage.AddFloat(m_lfoDelta);
        txMessage.AddFloat(m_lfoDeltaPanning);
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
          SendBoolMessage((int)AudioMessageTypes.FlangerPanningSetInState, m_inState);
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
          SendDoubleMessage((int)AudioMessageTypes.FlangerPanningSetMix, m_mix);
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
          SendDoubleMessage((int)AudioMessageTypes.FlangerPanningSetFeedback, m_feedback);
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
          SendDoubleMessage((int)AudioMessageTypes.FlangerPanningSetLfoDepth, m_lfoDepth);
        }
      }
    }

    /// <summary>
    /// The panning depth and the panning delta are kept apart from the plain LFO depth and delta,
    /// and each pair has its own message types.
    /// </summary>
    public double LfoDepthPanning
    {
      set
      {
        lock (m_lock)
        {
          m_lfoDepthPanning = value;
          SendDoubleMessage((int)AudioMessageTypes.FlangerPanningSetLfoDepthPanning, m_lfoDepthPanning);
        }
      }
    }

    /// <summary>
    /// Float rather than double, so it uses SendFloatMessage and CheckFloat, as LfoDeltaPanning
    /// does.
    /// </summary>
    public float LfoDelta
    {
      set
      {
        lock (m_lock)
        {
          m_lfoDelta = value;
          SendFloatMessage((int)AudioMessageTypes.FlangerPanningSetLfoDelta, m_lfoDelta);
        }
      }
    }

    public float LfoDeltaPanning
    {
      set
      {
        lock (m_lock)
        {
          m_lfoDeltaPanning = value;
          SendFloatMessage((int)AudioMessageTypes.FlangerPanningSetLfoDeltaPanning, m_lfoDeltaPanning);
        }
      }
    }

    /// <summary>
    /// Reads both routes back with the same get type, passing 0 and 1 to pick each one, then the
    /// remaining values; the chain stops at the first mismatch.
    /// </summary>
    public override bool Check(Connection connection)
    {
      bool ok = CheckSIntIntInt(connection, (int)AudioMessageTypes.FlangerPanningGetInputRoute, "panning flanger inputRouteL", 0, 0, m_inputRoute[0]) &&
        CheckSIntIntInt(connection, (int)AudioMessageTypes.FlangerPanningGetInputRoute, "panning flanger inputRouteR", 1, 1, m_inputRoute[1]) &&
        CheckBool(connection, (int)AudioMessageTypes.FlangerPanningUsed, "panning flanger used", m_used) &&
        CheckBool(connection, (int)AudioMessageTypes.FlangerPanningGetInState, "panning flanger inState", m_inState) &&
        CheckDouble(connection, (int)AudioMessageTypes.FlangerPanningGetMix, "panning flanger mix", m_mix) &&
        CheckDouble(connection, (int)AudioMessageTypes.FlangerPanningGetFeedback, "panning flanger feedback", m_feedback) &&
        CheckDouble(connection, (int)AudioMessageTypes.FlangerPanningGetLfoDepth, "panning flanger LFODepth", m_lfoDepth) &&
        CheckDouble(connection, (int)AudioMessageTypes.FlangerPanningGetLfoDepthPanning, "panning flanger LFODepthPanning", m_lfoDepthPanning) &&
        CheckFloat(connection, (int)AudioMessageTypes.FlangerPanningGetLfoDelta, "panning flanger LFODelta", m_lfoDelta) &&
        CheckFloat(connection, (int)AudioMessageTypes.FlangerPanningGetLfoDeltaPanning, "panning flanger LFODeltaPanning", m_lfoDeltaPanning);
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
    private double m_lfoDepth;
    private double m_lfoDepthPanning;
    private float m_lfoDelta;
    private float m_lfoDeltaPanning;
  }
}
