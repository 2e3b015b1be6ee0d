/*
 * Keeps a copy of one enhancer's settings and mirrors it to the audio engine. Each property setter
 * stores its value under m_lock and sends it with its own message type, ResendMessages packs the
 * whole state into one message, and Check reads values back and compares them. The base block gets
 * the instance number, the set-state message type and the start slot of the enhancer outputs, and
 * the constructor then calls Init to load defaults.
 */
namespace PRIRORA.AudioEngineLib
{
  /// <summary>
  /// Interface to Enhancer DSP component (AlviraIO)
  /// </summary>
  public class EnhancerProcess : MonoProcessBlock, IInOutProcess
  {
    public EnhancerProcess(ISendsToConnections connections, int enhancerNum)
        : base(connections, enhancerNum, (int)AudioMessageTypes.EnhancerSetState, FixedRoutes.ENHANCER_START_SLOT)
    {
      Init();
    }

    /// <summary>
    /// Loads defaults locally without sending: a silent input, processing off, in and out gain of
    /// 1.0, both cut-offs at 0.5, and drive and amount at zero.
    /// </summary>
    public override void Init()
    {
      m_inputRoute = FixedRoutes.SILENCE;
      m_inState = false;
      m_inGain = 1.0f;
      m_outGain = 1.0f;
      m_lfCutOff = 0.5f;
      m_lfDrive = 0.0f;
      m_lfAmount = 0.0f;
      m_hfCutOff = 0.5f;
      m_hfDrive = 0.0f;
      m_hfAmount = 0.0f;
    }

    /// <summary>
    /// The field order here sets the layout of the state message: number, used, in-state, route,
    /// the two gains, then the three low-frequency values and the three high-frequency values.
    /// </summary>
    public override void ResendMessages(ISendsToConnections connectionsForResend)
    {
      lock (m_lock)
      {
        TxMessage txMessage = TxMessage.Allocate((int)AudioMessageTypes.EnhancerSetStateResponse, 128);
        txMessage.AddInt(Num);
        txMessage.AddBool(m_used);
        txMessage.AddBool(m_inState);
        txMessage.AddInt(m_inputRoute);
        txMessage.AddFloat(m_inGain);
        txMessage.AddFloat(m_outGain);
        txMessage.AddFloat(m_lfCutOff);
        txMessage.AddFloat(m_lfDrive);
        txMessage.AddFloat(m_lfAmount);
        txMessage.AddFloat(m_hfCutOff);
        txMessage.AddFloat(m_hfDrive);
        txMessage.AddFloat(m_hfAmount);

        connectionsForResend.SendMessage(txMessage, false);
      }
    }

    /// <summary>
    /// The properties are write-only; each locks, stores and then sends, so the stored value and
    /// the sent message stay in step when calls come from several threads.
    /// </summary>
    public bool InState
    {
      set
      {
        lock (m_lock)
        {
          m_inState = value;
          SendBoolMessage((int)AudioMessageTypes.EnhancerSetInState, m_inState);
        }
      }
    }

    public float InGain
    {
      set
      {
        lock (m_lock)
        {
          m_inGain = value;
          SendFloatMessage((int)AudioMessageTypes.EnhancerSetInGain, m_inGain);
        }
      }
    }

    public float OutGain
    {
      set
      {
        lock (m_lock)
        {
          m_outGain = value;
          SendFloatMessage((int)AudioMessageTypes.EnhancerSetOutGain, m_outGain);
        }
      }
    }

    public float LfCutOff
    {
      set
      {
        lock (m_lock)
        {
          m_lfCutOff = value;
          SendFloatMessage((int)AudioMessageTypes.EnhancerSetLfCutOff, m_lfCutOff);
        }
      }
    }

    public float HfCutOff
    {
      set
      {
        lock (m_lock)
        {
          m_hfCutOff = value;
          SendFloatMessage((int)AudioMessageTypes.EnhancerSetHfCutOff, m_hfCutOff);
        }
      }
    }

    public float LfDrive
    {
      set
      {
        lock (m_lock)
        {
          m_lfDrive = value;
          SendFloatMessage((int)AudioMessageTypes.EnhancerSetLfDrive, m_lfDrive);
        }
      }
    }

    public float HfDrive
    {
      set
      {
        lock (m_lock)
        {
          m_hfDrive = value;
          SendFloatMessage((int)AudioMessageTypes.EnhancerSetHfDrive, m_hfDrive);
        }
      }
    }

    public float LfAmount
    {
      set
      {
        lock (m_lock)
        {
          m_lfAmount = value;
          SendFloatMessage((int)AudioMessageTypes.EnhancerSetLfAmount, m_lfAmount);
        }
      }
    }

    public float HfAmount
    {
      set
      {
        lock (m_lock)
        {
          m_hfAmount = value;
          SendFloatMessage((int)AudioMessageTypes.EnhancerSetHfAmount, m_hfAmount);
        }
      }
    }

    /// <summary>
    /// Reads each setting back from the engine and compares it with the stored value; the
    /// &amp;&amp; chain stops at the first mismatch and yields false.
    /// </summary>
    public override bool Check(Connection connection)
    {
      bool commandOk = true;

      // Use a string to shorten the commands a bit, such that they fit on one line!
      //
      string str = "Enhancer ";

      // commandOk starts as true, so the &= leaves it equal to the result of the chain.
      commandOk &=
           CheckBool(connection, (int)AudioMessageTypes.EnhancerUsed, str + "used", m_used) &&
           CheckBool(connection, (int)AudioMessageTypes.EnhancerGetInState, str + "inState", m_inState) &&
           CheckInt(connection, (int)AudioMessageTypes.EnhancerGetInputRoute, str + "input route", m_inputRoute) &&
           CheckFloat(connection, (int)AudioMessageTypes.EnhancerGetLfCutOff, str + "LF cut off", m_lfCutOff) &&
           CheckFloat(connection, (int)AudioMessageTypes.EnhancerGetHfCutOff, str + "HF cut off", m_hfCutOff) &&
           CheckFloat(connection, (int)AudioMessageTypes.EnhancerGetLfDrive, str + "LF drive", m_lfDrive) &&
           CheckFloat(connection, (int)AudioMessageTypes.EnhancerGetHfDrive, str + "HF drive", m_hfDrive) &&
           CheckFloat(connection, (int)AudioMessageTypes.EnhancerGetLfAmount, str + "LF amount", m_lfAmount) &&
           CheckFloat(connection, (int)AudioMessageTypes.EnhancerGetHfAmount, str + "HF amount", m_hfAmount);

      return commandOk;
    }

    // Module state information
    //
    private bool m_inState;
    /// <summary>
    /// Values as last set through the properties or Init; ResendMessages and Check read these
    /// fields.
    /// </summary>
    private float m_inGain;
    private float m_outGain;
    private float m_lfCutOff;
    private float m_lfDrive;
    private float m_lfAmount;
    private float m_hfCutOff;
    private float m_hfDrive;
    private float m_hfAmount;
  }
}
