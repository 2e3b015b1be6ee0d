/*
 * Mirrors the settings of one band-split flanger to the audio engine. Each setter stores its value
 * under m_lock and sends it with its own message type, ResendMessages sends the whole state in one
 * message, and Check reads values back and compares them. The crossover coefficients are a fixed
 * array of seven doubles, sent and checked as a whole.
 */
namespace PRIRORA.AudioEngineLib
{
  using System;
  using PRIRORA.NetworkTypes;

  /// <summary>
  /// Interface to Flanger DSP component of type FlangerBandsplitIO (AlviraIO)
  /// </summary>
  public sealed class FlangerBandsplitProcess : MonoProcessBlock, IInOutProcess
  {
    public FlangerBandsplitProcess(ISendsToConnections connections, int flangerBandsplitNum) :
        base(connections, flangerBandsplitNum, (int)AudioMessageTypes.FlangerBandsplitSetState, FixedRoutes.FLANGER_BANDSPLIT_START_SLOT)
    {
      Init();
    }

    /// <summary>
    /// Defaults are a silent input, processing off, zeros, and a new zero-filled array of seven
    /// crossover coefficients, so ResendMessages always has seven values to write.
    /// </summary>
    public override void Init()
    {
      m_inputRoute = FixedRoutes.SILENCE;
      m_inState = false;
      m_mix = 0.0;
      m_feedback = 0.0;
      m_lfoDepth = 0.0;
      m_crossoverCoeff = new double[7];
      m_lfoDelta = 0.0f;
    }

    /// <summary>
    /// The coefficients go between the LFO depth and the LFO delta, one double each in array order,
    /// and the float LFO delta comes last.
    /// </summary>
    public override void ResendMessages(ISendsToConnections connectionsForResend)
    {
      lock (m_lock)
      {
        TxMessage txMessage = TxMessage.Allocate((int)AudioMessageTypes.FlangerBandsplitSetStateResponse, 128);
        txMessage.AddInt(Num);
        txMessage.AddBool(m_used);
        txMessage.AddBool(m_inState);
        txMessage.AddInt(m_inputRoute);
        txMessage.AddDouble(m_mix);
        txMessage.AddDouble(m_feedback);
        txMessage.AddDouble(m_lfoDepth);

        for (int i = 0; i < m_crossoverCoeff.Length; ++i)
        {
          txMessage.AddDouble(m_crossoverCoeff[i]);
        }

        txMessage.AddFloat(m_lfoDelta);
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
          SendBoolMessage((int)AudioMessageTypes.FlangerBandsplitSetInState, m_inState);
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
          SendDoubleMessage((int)AudioMessageTypes.FlangerBandsplitSetMix, m_mix);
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
          SendDoubleMessage((int)AudioMessageTypes.FlangerBandsplitSetFeedback, m_feedback);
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
          SendDoubleMessage((int)AudioMessageTypes.FlangerBandsplitSetLfoDepth, m_lfoDepth);
        }
      }
    }

    /// <summary>
    /// Accepts only an array of exactly seven entries; any other length prints an error, sends
    /// nothing and keeps the previous coefficients. A null array throws at the Length check. The
    /// array itself is stored, not copied, so the caller and this object share it.
    /// </summary>
    public void SetCrossoverCoeff(double[] crossoverCoeff)
    {
      lock (m_lock)
      {
        if (crossoverCoeff.Length == 7)
        {
          m_crossoverCoeff = crossoverCoeff;
          SendDoubleArrayMessage((int)AudioMessageTypes.FlangerBandsplitSetCrossoverCoeff, m_crossoverCoeff);
        }
        else
        {
          Console.WriteLine("FlangerBandsplitProcess.SetCrossoverCoeff(): ERROR: Invalid array size");
        }
      }
    }

    public float LfoDelta
    {
      set
      {
        lock (m_lock)
        {
          m_lfoDelta = value;
          SendFloatMessage((int)AudioMessageTypes.FlangerBandsplitSetLfoDelta, m_lfoDelta);
        }
      }
    }

    /// <summary>
    /// Checks the input route first and the coefficient array as one value; the chain stops at the
    /// first mismatch.
    /// </summary>
    public override bool Check(Connection connection)
    {
      bool ok = CheckInt(connection, (int)AudioMessageTypes.FlangerBandsplitGetInputRoute, "band split flanger input route", m_inputRoute) &&
      CheckBool(connection, (int)AudioMessageTypes.FlangerBandsplitUsed, "band split flanger used", m_used) &&
      CheckBool(connection, (int)AudioMessageTypes.FlangerBandsplitGetInState, "band split flanger inState", m_inState) &&
      CheckDouble(connection, (int)AudioMessageTypes.FlangerBandsplitGetMix, "band split flanger mix", m_mix) &&
      CheckDouble(connection, (int)AudioMessageTypes.FlangerBandsplitGetFeedback, "band split flanger feedback", m_feedback) &&
      CheckDouble(connection, (int)AudioMessageTypes.FlangerBandsplitGetLfoDepth, "band split flanger LFODepth", m_lfoDepth) &&
      CheckDoubleArray(connection, (int)AudioMessageTypes.FlangerBandsplitGetCrossoverCoeff, "band split crossoverCoeff", m_crossoverCoeff) &&
      CheckFloat(connection, (int)AudioMessageTypes.FlangerBandsplitGetLfoDelta, "band split flanger LFODelta", m_lfoDelta);
      return ok;
    }

    // Module state information
    //
    private bool m_inState;
    private double m_mix;
    private double m_feedback;
    private double m_lfoDepth;
    /// <summary>
    /// Always holds seven entries, set either by Init or by SetCrossoverCoeff.
    /// </summary>
    private double[] m_crossoverCoeff;
    private float m_lfoDelta;
  }
}
