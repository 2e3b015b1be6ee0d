/*
 * Static entry point for output actions of three kinds, MIDI, GPI and event, each kept in its own
 * singleton registry. Create and Edit pick the registry from the runtime type of the settings.
 * Lookups, Delete, SetArmed and SetOneShot find it by asking each registry in turn whether it
 * holds the uid. New uids come from one shared counter counting down from Int32.MaxValue, so they
 * are distinct across all three registries.
 */
using System;
using IOActionManagement;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.OutputActionLib;

namespace PRIRORA.IOActionManagement
{
    public static class OutputActionManager
    {
        /// <summary>
        /// None covers settings of any other type and uids that no registry holds.
        /// </summary>
        private enum OutputActionType { None, Midi, Gpi, Event };

        /// <summary>
        /// The uid the next Create will receive; it only counts down.
        /// </summary>
        private static int LastAssignedUid = Int32.MaxValue;

        /// <summary>
        /// Returns the output action with this uid from whichever registry holds it, or null when
        /// none does.
        /// </summary>
        public static OutputAction GetInputAction(int uid)
        {
            switch (GetOutputActionType(uid))
            {
                case OutputActionType.Midi:
                    return MidiOutputActionManager.ExitEmulator.Get(uid);
                case OutputActionType.Gpi:
                    return GpiOutputActionManager.ExitEmulator.Get(uid);
                case OutputActionType.Event:
                    return EventOutputActionManager.ExitEmulator.Get(uid);
                default:
                    return null;
            }
        }

        public static OutputAction Create(OutputActionEventArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            OutputAction act = null;

            // Settings of an unknown type fall through the switch and return null without drawing
            // a uid.
            switch (GetOutputActionType(args))
            {
                case OutputActionType.Midi:
                    // MIDI settings without a Message yield null, and the uid drawn for it is then
                    // held by no action.
                    act = CreateMidiOutputAction(GetNextUid(), args as MidiOutputActionEventArgs);
                    if (act != null)
                    {
                        MidiOutputActionManager.ExitEmulator.Register((MidiOutputAction)act);
                    }
                    break;
                case OutputActionType.Gpi:
                    act = CreateGpiOutputAction(GetNextUid(), args as GpioOutputActionEventArgs);
                    GpiOutputActionManager.ExitEmulator.Register((GpiOutputAction)act);
                    break;
                case OutputActionType.Event:
                    act = CreateEventOutputAction(GetNextUid(), args as EventOutputActionEventArgs);
                    EventOutputActionManager.ExitEmulator.Register((EventOutputAction)act);
                    break;
            }

            return act;
        }

        public static void Delete(int uid)
        {
            switch (GetOutputActionType(uid))
            {
                case OutputActionType.Midi:
                    MidiOutputActionManager.ExitEmulator.Unregister(uid);
                    break;
                case OutputActionType.Gpi:
                    GpiOutputActionManager.ExitEmulator.Unregister(uid);
                    break;
                case OutputActionType.Event:
                    EventOutputActionManager.ExitEmulator.Unregister(uid);
                    break;
            }
        }

        /// <summary>
        /// The registry comes from args, not from where uid currently lives. The old action is
        /// removed from that registry, and a new one with the same uid is built from args and
        /// registered. For MIDI settings without a Message, the old action is removed and null is
        /// returned.
        /// </summary>
        public static OutputAction Edit(int uid, OutputActionEventArgs args)
        {
            OutputActionType type = GetOutputActionType(args);

            switch (type)
            {
                case OutputActionType.Midi:
                    MidiOutputActionManager.ExitEmulator.Unregister(uid);
                    MidiOutputAction midiAct = CreateMidiOutputAction(uid, args as MidiOutputActionEventArgs);
                    if (midiAct != null)
                    {
                        MidiOutputActionManager.ExitEmulator.Register(midiAct);
                    }
                    return midiAct;

                case OutputActionType.Gpi:
                    GpiOutputActionManager.ExitEmulator.Unregister(uid);
                    GpiOutputAction gpiAct = CreateGpiOutputAction(uid, args as GpioOutputActionEventArgs);
                    GpiOutputActionManager.ExitEmulator.Register(gpiAct);
                    return gpiAct;

                case OutputActionType.Event:
                    EventOutputActionManager.ExitEmulator.Unregister(uid);
                    EventOutputAction eventAct = CreateEventOutputAction(uid, args as EventOutputActionEventArgs);
                    EventOutputActionManager.ExitEmulator.Register(eventAct);
                    return eventAct;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Does nothing when no registry holds uid; SetOneShot behaves the same way.
        /// </summary>
        public static void SetArmed(int uid, bool armed)
        {
            OutputAction action = GetInputAction(uid);

            if (action != null)
            {
                action.Armed = armed;
            }
        }

        public static void SetOneShot(int uid, bool oneShot)
        {
            OutputAction action = GetInputAction(uid);

            if (action != null)
            {
                action.OneShot = oneShot;
            }
        }


        /// <summary>
        /// The is tests are false on null, so null args give None.
        /// </summary>
        private static OutputActionType GetOutputActionType(OutputActionEventArgs args)
        {
            if (args is MidiOutputActionEventArgs)
            {
                return OutputActionType.Midi;
            }
            else if (args is GpioOutputActionEventArgs)
            {
                return OutputActionType.Gpi;
            }
            else if (args is EventOutputActionEventArgs)
            {
                return OutputActionType.Event;
            }

            return OutputActionType.None;
        }

        private static OutputActionType GetOutputActionType(int uid)
        {
            // Registries are checked in the order MIDI, GPI, event, and the first that holds the
            // uid decides the type.
            if (MidiOutputActionManager.ExitEmulator.Contains(uid))
            {
                return OutputActionType.Midi;
            }
            else if (GpiOutputActionManager.ExitEmulator.Contains(uid))
            {
                return OutputActionType.Gpi;
            }
            else if (EventOutputActionManager.ExitEmulator.Contains(uid))
            {
                return OutputActionType.Event;
            }

            return OutputActionType.None;
        }

        /// <summary>
        /// Decrement returns the lowered value, and adding one gives back the value before it: the
        /// first call lowers Int32.MaxValue to Int32.MaxValue − 1 and returns Int32.MaxValue.
        /// </summary>
        private static int GetNextUid()
        {
            // The atomic decrement hands out the current value and lowers it for the next call,
            // so concurrent calls each receive a distinct uid.
            return System.Threading.Interlocked.Decrement(ref LastAssignedUid) + 1;
        }

        private static MidiOutputAction CreateMidiOutputAction(int uid, MidiOutputActionEventArgs settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            // No message means no action: null is returned rather than an action without data.
            if (settings.Message == null)
            {
                return null;
            }

            // The message is passed as IOutputActionData together with the armed, one-shot and
            // send-to-all-channels flags from settings.
            return new MidiOutputAction(uid, (NetworkTypes.OutputActionLib.IOutputActionData)settings.Message,
                settings.Armed, settings.OneShot, (settings as MidiOutputActionEventArgs).SendToAllChannels);
        }

        private static GpiOutputAction CreateGpiOutputAction(int uid, GpioOutputActionEventArgs settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            // Copies the message and the armed and one-shot flags into a new action under the
            // given uid.
            return new GpiOutputAction(uid, settings.Message, settings.Armed, settings.OneShot);
        }

        private static EventOutputAction CreateEventOutputAction(int uid, EventOutputActionEventArgs settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            return new EventOutputAction(uid, settings.Message, settings.Armed, settings.OneShot);
        }
    }
}
