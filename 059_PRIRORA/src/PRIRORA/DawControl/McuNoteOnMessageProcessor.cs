/*
 * Turns an incoming note-on into an LED state and passes it to the protocol handler's action for
 * the control message and index that the note maps to.
 */
using System;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.DawControl
{
  /// <summary>
  ///   Handles NoteOnMessage objects that are passed from an INprMidiIO object to the DAW Control Model.
  /// </summary>
  public class McuNoteOnMessageProcessor
  {
    private static readonly SeverityTraceSource Logger = new SeverityTraceSource(nameof(McuNoteOnMessageProcessor), SourceLevels.Warning);
    private readonly DawProtocolHandler _handler;
    private readonly McuNoteOnMidiCodeLookup _midiCodeLookup;

    public McuNoteOnMessageProcessor(DawProtocolHandler handler, McuNoteOnMidiCodeLookup midiCodeLookup)
    {
      _handler = handler;
      _midiCodeLookup = midiCodeLookup;
    }

    public void ProcessNoteOn(int note, int velocity)
    {
      Logger.TraceEvent(TraceEventType.Information, 0, $"ProcessNoteOn called with note={note:x} vel={velocity:x}");
      // Velocity 0 or below means off, exactly 1 means flash, and any other positive velocity
      // means on.
      var ledVal = velocity > 0 ? LedDawControlValue.LedOn : LedDawControlValue.LedOff;

      if (velocity == 1)
        ledVal = LedDawControlValue.LedFlash;

      // A note with no mapping is logged and dropped, and no handler is invoked.
      var result = _midiCodeLookup.GetControlMessageForNoteOnValue(note);
      if (result != null)
        _handler.InvokeActionHandler(result.MessageType, result.Index, ledVal);
      else
        Logger.TraceEvent(TraceEventType.Error, 0, $"ProcessNoteOn could not find valid handler parameters for note={note:x} vel={velocity:x}");
    }
  }
}
