/*
 * A MidiHandler that does no processing on the caller's thread. It hands each received message to
 * one static PcDataQueue, created with highest thread priority. RxSingleMessage only enqueues the
 * message paired with its handler. The queue's callback, ProcessQueuedMessage, casts the handler
 * back and calls DoRx. Show adds this instance's receive count and the shared count to the base
 * output.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.MidiUtilsLib
{
  public class SingleThreadingMidiHandler : MidiHandler
  {
    private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource(
      "SingleThreadMidiHandler",
      SourceLevels.Information);

    private int _messageRxCount;
    private static int _totalMessageRxCount;

    /// <summary>
    /// Pairs a message with the handler that received it, because one queue serves every instance.
    /// </summary>
    private class QueuedMessage
    {
      private readonly MidiHandler handler;
      private readonly byte[] message;

      public QueuedMessage(MidiHandler handler, byte[] message)
      {
        this.handler = handler;
        this.message = message;
      }

      public MidiHandler MidiHandler
      {
        get { return handler; }
      }

      public byte[] Message
      {
        get { return message; }
      }
    }

    /// <summary>
    /// Static, so one queue is shared by all instances of this class.
    /// </summary>
    private static readonly PcDataQueue<QueuedMessage> RxQueue =
      new PcDataQueue<QueuedMessage>(
        "Single Thread MIDI RX Queue",
        TraceSource,
        (x) => ProcessQueuedMessage(x),
        ThreadPriority.Highest
        );

    private static void ProcessQueuedMessage(QueuedMessage queuedMessage)
    {
      // Counts messages taken off the queue for all instances, while _messageRxCount counts only
      // the messages one instance enqueued. The cast holds because only RxSingleMessage enqueues,
      // and it always passes this class.
      _totalMessageRxCount += 1;
      ((SingleThreadingMidiHandler) queuedMessage.MidiHandler).DoRx(queuedMessage.Message);
    }

    public SingleThreadingMidiHandler(IMidiPort midiPort)
      : base(midiPort)
    {
    }

    /// <summary>
    /// Can be called from any thread, as message handling is single threaded.
    /// </summary>
    public override void RxSingleMessage(byte[] message)
    {
      _messageRxCount += 1;
      RxQueue.Enqueue(new QueuedMessage(this, message));
    }

    public override void Show(string preamble)
    {
      base.Show(preamble);
      Console.WriteLine(string.Format(
        "{0}Messages received by this handler: {1}",
        preamble,
        _messageRxCount));
      Console.WriteLine(string.Format(
        "{0}Messages received by all single-threaded handlers: {1}",
        preamble,
        _totalMessageRxCount));
    }
  }
}
