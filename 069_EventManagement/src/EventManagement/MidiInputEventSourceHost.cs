/*
 * Turns incoming MIDI messages into the on/off status of an event source. Build creates a
 * MidiSignalDest, hooks its DetectedMessage event and registers it in the local trigger IO
 * registry under the event's routing id, and Destroy undoes the registration and the handler. Each
 * detected message is tested against the configured trigger message. A match sets the status true
 * and, in pulse mode, arms a one-shot timer that sets it false again; outside pulse mode, a
 * matching release message clears it. The trigger, channel mode and pulse flag come from a
 * protobuf memento or a settings event-args object, and CreateMemento and CollateEventArgs write
 * the same three values back out.
 */
namespace EventManagement
{
    using ProtoBuf;
    using PRIRORA.ConsoleIO;
    using PRIRORA.EventManagement;
    using PRIRORA.EventManagement.EventModuleHost;
    using PRIRORA.MidiIO;
    using PRIRORA.NetworkTypes;
    using PRIRORA.NetworkTypes.Events;
    using PRIRORA.NetworkTypes.EventManagement.Display;
    using PRIRORA.NetworkTypes.MidiLib;
    using PRIRORA.RoutingEngine.IO;
    using PRIRORA.Severity;
    using PRIRORA.TalbeVik.InputActionLib;
    using PRIRORA.UtilsLib;
    using System;
    using System.Threading;

    internal class MidiInputEventSourceHost : EventSourceHost
    {
        /// <summary>
        /// Created anew on each Build; it is the object GetRoutable hands out and the source of the
        /// DetectedMessage callbacks.
        /// </summary>
        private MidiSignalDest signalDest;

        /// <summary>
        /// Null until configured, and while it is null neither matcher ever matches.
        /// </summary>
        private MidiMessage triggerMessage;
        /// <summary>
        /// When true, both matchers ignore the channel of incoming messages; like pulseFire it
        /// defaults to true until configuration overwrites it.
        /// </summary>
        private bool respondToAllChannels;
        /// <summary>
        /// When true, each trigger produces a timed pulse and release messages are ignored; when
        /// false, the status latches until a release message arrives.
        /// </summary>
        private bool pulseFire;
        private readonly bool isRoutable = true;
        /// <summary>
        /// One-shot timer that ends a pulse; it is created lazily, reused by rearming and disposed
        /// only by StopPulseTimer.
        /// </summary>
        private Timer pulseTimer;
        /// <summary>
        /// Guards creation, rearming and disposal of pulseTimer so a reconfigure and a trigger
        /// cannot interleave on the field.
        /// </summary>
        private readonly object timerLock = new object();
        public MidiInputEventSourceHost(int eventRoutingId, int parentRoutingId, SeverityTraceSource traceSource) : base(eventRoutingId, parentRoutingId, traceSource)
        {
            respondToAllChannels = true;
            pulseFire = true;
        }

        /// <summary>
        /// Static, so every instance uses the same pulse length; with 500 ms, a trigger at t=0
        /// drops back to false at about t=0.5 s unless another trigger rearms the timer first.
        /// </summary>
        private static uint pulseDurationMs = 500;

        protected override string DebugTracableTypeName => "MidiInputEventSourceHost";

        public override bool IsRoutable => isRoutable;

        public override IRoutable GetRoutable()
        {
            return signalDest;
        }

        public override void Build()
        {
            // Tearing down first lets Build be called repeatedly without leaving the previous dest
            // registered or its handler attached.
            Destroy();
            base.Build();

            // The dest is created with the parent routing id, whereas the registry range is keyed
            // by this event's own routing id.
            signalDest = new MidiSignalDest(this.m_parentRoutingId);
            signalDest.DetectedMessage += OnDetectedMessage;

            LocalTriggerIORegistry localInstance = LocalTriggerIORegistry.Instance;
            localInstance.RegisterRange(new TriggerSlotIORange(SubHostID.InputEventSignalDest, this.m_eventRoutingId)
            {
                Dests = new MidiSignalDest[] { signalDest },
            });
        }

        public override void Destroy()
        {
            if (signalDest != null)
            {
                LocalTriggerIORegistry localInstance = LocalTriggerIORegistry.Instance;
                // Deregisters a range built the same way as in Build with the current dest, so it
                // has to run before Build replaces signalDest.
                localInstance.DeregisterRange(new TriggerSlotIORange(SubHostID.InputEventSignalDest, this.m_eventRoutingId)
                {
                    Dests = new MidiSignalDest[] { signalDest },
                });
                signalDest.DetectedMessage -= OnDetectedMessage;
            }

            base.Destroy();
        }

        /// <summary>
        /// Decides whether a message starts the event. A NoteOff trigger matches any NoteOff with
        /// the same note, whatever its velocity; every other trigger needs the whole message to
        /// match, on any channel when respondToAllChannels is set. Example: a NoteOn trigger on
        /// channel 1, note 60, with respondToAllChannels false rejects the same note on channel 2
        /// at the channel check.
        /// </summary>
        private bool MatchesTriggerMessage(MidiMessage message)
        {
            if (message == null || triggerMessage == null)
            {
                return false;
            }

            if (message.Channel != triggerMessage.Channel && !respondToAllChannels)
            {
                return false;
            }

            if (triggerMessage.CommandType == MidiMessage.Command.NoteOff)
            {
                if (message.CommandType != MidiMessage.Command.NoteOff ||
                    message.GetNote() != triggerMessage.GetNote())
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return respondToAllChannels ? message.SameMessageAnyChannel(triggerMessage) : message.CompareTo(triggerMessage) == 0;
            }

        }

        /// <summary>
        /// Decides whether a message ends a latched event, and is only consulted when pulseFire is
        /// false. A message of command type Other ends it on any channel, before any other check.
        /// Otherwise only a NoteOn trigger can be released: by an All Sound Off or All Notes Off
        /// control change, or by a NoteOff or zero-velocity NoteOn for the same note.
        /// </summary>
        private bool MatchesReleaseMessage(MidiMessage message)
        {
            if (message == null || triggerMessage == null)
            {
                return false;
            }

            if (message.CommandType == MidiMessage.Command.Other)
            {
                return true;
            }
            if (message.Channel != triggerMessage.Channel && !respondToAllChannels)
            {
                return false;
            }
            if (triggerMessage.CommandType != MidiMessage.Command.NoteOn)
            {
                return false;
            }
            if (message.CommandType != MidiMessage.Command.NoteOn &&
                message.CommandType != MidiMessage.Command.NoteOff)
            {
                if (message.IsControlChangeAllSoundOff() || message.IsControlChangeAllNotesOff())
                {
                    return true;
                }
                return false;
            }
            if (message.GetNote() != triggerMessage.GetNote())
            {
                return false;
            }
            // A NoteOn with velocity 0 is the standard MIDI way of sending a note off, so it
            // releases just like NoteOff.
            if (triggerMessage.CommandType == MidiMessage.Command.NoteOn)
            {
                if (message.CommandType == MidiMessage.Command.NoteOff)
                {
                    return true;
                }
                else if (message.CommandType == MidiMessage.Command.NoteOn && message.GetVelocity() == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The trigger test runs first, so a message that matches both trigger and release counts
        /// as a trigger. In pulse mode each further trigger rearms the timer, so repeated triggers
        /// less than 500 ms apart keep the status true.
        /// </summary>
        private void OnDetectedMessage(object sender, MidiInputEventArgs e)
        {
            if (MatchesTriggerMessage(e.Data as MidiMessage))
            {
                SetCurrentStatus(BoolValueEventArgs.True);
                if (pulseFire)
                {
                    StartPulseTimer();
                }
            }
            else if (!pulseFire && MatchesReleaseMessage(e.Data as MidiMessage))
            {
                StopPulseTimer();
                SetCurrentStatus(BoolValueEventArgs.False);
            }
        }

        /// <summary>
        /// Invoked from the timer callback, so it runs on a thread-pool thread and outside
        /// timerLock.
        /// </summary>
        internal void EndPulse()
        {
            SetCurrentStatus(BoolValueEventArgs.False);
        }

        /// <summary>
        /// Feeds a synthetic message through the same path as real input. On sends the trigger
        /// itself. Off sends the opposite note command on the trigger's channel and note: for a
        /// NoteOn trigger that is a NoteOff of the same note, which MatchesReleaseMessage accepts
        /// when not pulsing, while for a NoteOff trigger it is a NoteOn, which the release check
        /// rejects.
        /// </summary>
        public override void InvokeTest(bool on)
        {
            MidiInputEventArgs args;
            if (on)
            {
                args = new MidiInputEventArgs(triggerMessage);
            }
            else
            {
                args = new MidiInputEventArgs(MidiMessage.BuildCommonMessage(
                    triggerMessage.GetCommand() == MidiMessage.Command.NoteOn ? MidiMessage.Command.NoteOff : MidiMessage.Command.NoteOn,
                    triggerMessage.Channel, triggerMessage.GetNote(), 1, 0));
            }
            OnDetectedMessage(signalDest, args);
        }

        public override void ConfigureFromMemento(EventModuleHostMemento memento, Event owner)
        {
            base.ConfigureFromMemento(memento, owner);
            MidiInputEventSourceHostMemento argsvalue = memento as MidiInputEventSourceHostMemento;
            if (argsvalue != null)
            {
                triggerMessage = argsvalue.Message;
                respondToAllChannels = argsvalue.RespondToAllChannels;
                pulseFire = argsvalue.PulseFire;
                // Marks the module as restored from serialized state; ConfigureFromEventArgs
                // leaves CreationType as it is.
                CreationType = ModuleCreationType.AddViaSerialize;
                // A pending pulse is cancelled without resetting the status, so a status that is
                // already true stays true until a later pulse ends or a release arrives.
                StopPulseTimer();
            }
        }

        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
            base.ConfigureFromEventArgs(args, owner);
            MidiEventSourceSettingsValueEventArgs argsvalue = args as MidiEventSourceSettingsValueEventArgs;
            if (argsvalue != null)
            {
                triggerMessage = argsvalue.Message;
                respondToAllChannels = argsvalue.RespondToAllChannels;
                pulseFire = argsvalue.PulseFire;
                StopPulseTimer();
            }
        }

        /// <summary>
        /// Unknown means keep the current CreationType; any other value is applied before the
        /// settings, which do not change it.
        /// </summary>
        public void ConfigureWithCreationType(EventModuleSettingsValueEventArgs args, Event owner, ModuleCreationType creationType)
        {
            if (creationType != ModuleCreationType.Unknown)
            {
                CreationType = creationType;
            }
            ConfigureFromEventArgs(args, owner);
        }

        public override EventModuleHostMemento CreateMemento()
        {
            // Carries the same three values that ConfigureFromMemento reads back, plus the base
            // source flags.
            return new MidiInputEventSourceHostMemento(m_eventRoutingId, m_parentRoutingId, triggerMessage, respondToAllChannels, pulseFire,
                SourceStatusIsIgnored, SourceIsEventTally);
        }

        public override EventModuleSettingsValueEventArgs CollateEventArgs()
        {
            return new MidiEventSourceSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled, CurrentStatusBool,
                triggerMessage, respondToAllChannels, pulseFire, SourceStatusIsIgnored, SourceIsEventTally, CreationType);
        }

        private void StopPulseTimer()
        {
            lock (timerLock)
            {
                pulseTimer?.Dispose();
                pulseTimer = null;
            }
        }

        private void StartPulseTimer()
        {
            lock (timerLock)
            {
                if (pulseTimer == null)
                {
                    // Due after pulseDurationMs with an infinite period, so it fires once; the
                    // next trigger rearms this instance with Change instead of creating a new one.
                    pulseTimer = new Timer(OnPulseTimerElapsed, null, pulseDurationMs, Timeout.Infinite);
                }
                else
                {
                    pulseTimer.Change(pulseDurationMs, Timeout.Infinite);
                }
            }
        }

        private void OnPulseTimerElapsed(object state)
        {
            EndPulse();
        }

        /// <summary>
        /// Protobuf-serialized state of the host; field numbers 1 to 3 identify the three values on
        /// the wire and must stay stable.
        /// </summary>
        [ProtoContract]
        public class MidiInputEventSourceHostMemento : EventSourceHostMemento
        {
            [ProtoMember(1)]
            private readonly MidiMessage message;

            [ProtoMember(2)]
            private readonly bool respondToAllChannels;

            [ProtoMember(3)]
            private readonly bool pulseFire;

            /// <summary>
            /// Parameterless constructor used by protobuf-net when deserializing.
            /// </summary>
            public MidiInputEventSourceHostMemento()
            { }
            /// <summary>
            /// The fifth base argument, which the user-key memento fills with its
            /// switch-follows-tally flag, is always false here.
            /// </summary>
            public MidiInputEventSourceHostMemento(int eventRoutingId, int parentRoutingId, MidiMessage message, bool respondToAllChannels, bool pulseFire, bool sourceStatusIsIgnored, bool sourceIsEventTally) : base(eventRoutingId, parentRoutingId, sourceStatusIsIgnored, sourceIsEventTally, false)
            {
                this.message = message;
                this.respondToAllChannels = respondToAllChannels;
                this.pulseFire = pulseFire;
            }

            public MidiMessage Message => message;
            public bool RespondToAllChannels => respondToAllChannels;
            public bool PulseFire => pulseFire;
        }

    }
}
