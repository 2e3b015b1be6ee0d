/*
 * Fires timecode-triggered input actions when a timecode arrives from the port manager. Each
 * registration change copies the registry's Actions into a local list and clears two cached zones.
 * A zone is a run of adjacent entries that share one timecode. Every registration attaches
 * InputDetected as a listener, and an unregistration that leaves the list empty detaches it.
 * InputDetected uses the previous and next zone to match a timecode stepping forward or back by
 * one run without a full scan. On a jump it searches the list and re-anchors the zones, and it
 * fires the matches outside the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.TalbeVik.TimecodeLib;
using PRIRORA.NetworkTypes.TimecodeLib;

namespace IOActionManagement
{
    internal sealed class TimecodeInputActionManager : InputActionRegistry<TimecodeInputAction>
    {
        private Zone prevZone;
        private Zone nextZone;
        /// <summary>
        /// Snapshot of Actions, replaced under MapLock on every register or unregister; the zone
        /// indexes point into this list.
        /// </summary>
        private List<TimecodeInputAction> InputAcitonList = new List<TimecodeInputAction>();
        /// <summary>
        /// Guards the list and both zones so InputDetected sees them as one consistent state.
        /// </summary>
        private readonly object MapLock = new object();

        public TimecodeInputActionManager()
        { }

        private static readonly System.Lazy<TimecodeInputActionManager> _instance =
           new System.Lazy<TimecodeInputActionManager>(() => new TimecodeInputActionManager());

        public static TimecodeInputActionManager ExitEmulator
        {
            get { return _instance.Value; }
        }

        protected override void OnRegistered(TimecodeInputAction input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("timecodeInputAction");
            }

            lock (MapLock)
            {
                InputAcitonList = new List<TimecodeInputAction>(Actions);
            }

            Singleton<TimecodePortManager>.Instance.AttachInputActionListener(InputDetected);
            // Old zone indexes may point at the wrong entries of the new list, so they are dropped
            // and the next timecode takes the search path.
            ResetZones();
        }

        protected override void OnUnregistered(TimecodeInputAction input)
        {
            bool hasActions;

            lock (MapLock)
            {
                InputAcitonList = new List<TimecodeInputAction>(Actions);
                // hasActions is true when the list is empty, and only then is the listener
                // detached.
                hasActions = InputAcitonList.Count == 0;
            }

            if (hasActions == true)
            {
                Singleton<TimecodePortManager>.Instance.DetachInputActionListener(InputDetected);
            }

            ResetZones();
        }

        private void ResetZones()
        {
            lock (MapLock)
            {
                prevZone = null;
                nextZone = null;
            }
        }

        /// <summary>
        /// A run of Count adjacent list entries, starting at Lower, that all carry timecode Data;
        /// Upper is the last index, so Lower 3 and Count 2 give Upper 4.
        /// </summary>
        private class Zone
        {
            public Zone(int lower, int count, Timecode data)
            {
                Lower = lower;
                Count = count;
                Upper = lower + count - 1;
                Data = data;
            }

            public int Lower { get; private set; }
            public int Upper { get; private set; }
            public int Count { get; private set; }
            public Timecode Data { get; private set; }
        }

        public void InputDetected(object sender, TimecodeInputEventArgs e)
        {
            if (e == null || e.Data == null)
            {
                throw new ArgumentNullException("input");
            }

            // Data that is not a Timecode gives null, and the call then returns without firing.
            Timecode trigger = e.Data as Timecode;

            List<TimecodeInputAction> schList = null;

            lock (MapLock)
            {
                if (InputAcitonList.Count == 0 || trigger == null)
                {
                    return;
                }

                else if (nextZone != null && trigger == nextZone.Data)
                {
                    // On a forward step the trigger equals the expected next run, so that run
                    // fires, becomes prevZone, and the run after its Upper becomes nextZone, or
                    // null past the end. With timecodes [10,10,20,30,30] and nextZone at 20 (index
                    // 2), index 2 fires and nextZone becomes the 30 run at indexes 3–4.
                    schList = InputAcitonList.GetRange(nextZone.Lower, nextZone.Count);

                    prevZone = nextZone;

                    int index = nextZone.Upper + 1;
                    nextZone = (index < InputAcitonList.Count) ?
                        GetZone(index, (Timecode)InputAcitonList.ElementAt(index).Data) : null;
                }

                else if (prevZone != null && trigger == prevZone.Data)
                {
                    // A backward step mirrors the forward one: the previous run fires and becomes
                    // nextZone, and the run ending just before its Lower becomes prevZone, or null
                    // at the start.
                    schList = InputAcitonList.GetRange(prevZone.Lower, prevZone.Count);

                    nextZone = prevZone;

                    int index = prevZone.Lower - 1;
                    prevZone = (index >= 0) ? GetZoneBackward(index, (Timecode)InputAcitonList.ElementAt(index).Data) : null;
                }

                else if ((nextZone != null && trigger > nextZone.Data) ||
                    (prevZone != null && trigger < prevZone.Data) ||
                    (prevZone == null && nextZone == null))
                {
                    // On a jump, or when no zones are cached, a full scan finds every action with
                    // an equal timecode and the zones are re-anchored around the trigger. A
                    // trigger strictly between the two zones matches none of the branches and
                    // fires nothing.
                    schList = InputAcitonList.FindAll(t => (Timecode)t.Data == trigger).ToList();

                    SetNewLookupIndex(trigger);
                }
            }

            // Firing happens after the lock is released, so action handlers run without holding
            // MapLock.
            if (schList != null && schList.Count > 0)
            {
                BroadcastTimecodeInput(schList, e);
            }
        }

        private void SetNewLookupIndex(Timecode timecode)
        {
            lock (MapLock)
            {
                // The list is non-empty here because InputDetected returns early on an empty list.
                Timecode first = (Timecode)InputAcitonList[0].Data;

                Timecode last = (Timecode)InputAcitonList[InputAcitonList.Count - 1].Data;

                if (timecode < first)
                {
                    prevZone = null;
                    nextZone = GetZone(0, first);
                    return;
                }
                else if (timecode > last)
                {
                    nextZone = null;
                    prevZone = GetZoneBackward(InputAcitonList.Count - 1, last);
                    return;
                }

                // Finds the first entry later than timecode; the run before it becomes prevZone
                // and its own run becomes nextZone. With [10,10,20,30,30] and timecode 20, i stops
                // at 3, giving prevZone Lower 2 Count 1 and nextZone Lower 3 Count 2. When
                // timecode equals the last entry, no entry is later and the zones stay as they
                // were.
                for (int i = 0; i < InputAcitonList.Count; i++)
                {
                    Timecode tc = (Timecode)InputAcitonList[i].Data;

                    if (tc > timecode)
                    {
                        Timecode ptc = (Timecode)InputAcitonList[i - 1].Data;

                        prevZone = (i != 0) ? GetZoneBackward(i - 1, ptc) : null;
                        nextZone = GetZone(i, tc);

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Walks forward from index while entries equal data, so Count is the run length; from
        /// index 3 over [..,30,30], i reaches 5 and Count is 2.
        /// </summary>
        private Zone GetZone(int index, Timecode data)
        {
            int i = index;

            // MapLock is already held when this is reached from InputDetected; Monitor locks are
            // re-entrant, so the nested lock does not block.
            lock (MapLock)
            {
                while (i < InputAcitonList.Count &&
                    (Timecode)InputAcitonList[i].Data == data) i++;
            }

            return new Zone(index, i - index, data);
        }

        /// <summary>
        /// Walks backward while entries equal timecode, stopping one before the run, so Lower is i
        /// + 1 and Count is index − i; from index 1 over [10,10,..], i reaches −1, giving Lower 0
        /// and Count 2.
        /// </summary>
        private Zone GetZoneBackward(int index, Timecode timecode)
        {
            int i = index;

            lock (MapLock)
            {
                while (i >= 0 && (Timecode)InputAcitonList[i].Data == timecode) i--;
            }

            return new Zone(i + 1, index - i, timecode);
        }

        private static void BroadcastTimecodeInput(List<TimecodeInputAction> operators,
            TimecodeInputEventArgs args)
        {
            if (operators == null || operators.Count == 0)
            {
                return;
            }

            // Null entries in the list are skipped.
            foreach (TimecodeInputAction action in
                operators.Where((t) => t != null))
            {
                action.Fire(args);
            }
        }
    }
}
