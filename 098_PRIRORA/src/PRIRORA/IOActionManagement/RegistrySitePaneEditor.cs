using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.TalbeVik.OutputActionLib;
using PRIRORA.TalbeVik.TimecodeLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.IOActionManagement
{
    /// <summary>
    /// This class extends the <see cref="AddinLoaderPaneEditor{TInputAction}"/> by using and implementing 
    /// the <see cref="TimecodeInputEventArgs"/>-Semantics for the <see cref="InputAction"/>.
    /// 
    /// So far the data structure is implemented is linear search. A faster approach is bucket search, to resort the
    /// list with the new index list. Therefore we can use dictionary. However, this is optional, because the 
    /// amount of elements in the action list is rather small in our practical use.
    /// </summary>
    /// <inheritdoc />
    internal sealed class RegistrySitePaneEditor : AddinLoaderPaneEditor<TimecodeInputAction>
    {
        #region Helper Class

        /// <summary>
        /// This class represents a block of <see cref="TimecodeInputAction"/>.
        /// </summary>
        private class TimecodeBlock
        {
            private int lower;

            /// <summary>
            /// Gets or sets the lower index.
            /// </summary>
            /// <value>The lower index.</value>
            public int Lower
            {
                get { return lower; }
                private set { lower = value; }
            }

            private int upper;

            /// <summary>
            /// Gets or sets the upper index.
            /// </summary>
            /// <value>The upper index.</value>
            public int Upper
            {
                get { return upper; }
                private set { upper = value; }
            }

            private int count;

            /// <summary>
            /// Gets or sets the count of elements.
            /// </summary>
            /// <value>The count of elements.</value>
            public int Count
            {
                get { return count; }
                private set { count = value; }
            }

            private Timecode data;

            /// <summary>
            /// Gets or sets the shared timecode of the block.
            /// </summary>
            /// <value>The shared timecode of the block.</value>
            public Timecode Data
            {
                get { return data; }
                private set { data = value; }
            }

            public TimecodeBlock(int lower, int count, Timecode data)
            {
                Lower = lower;
                Count = count;
                // Upper is inclusive: a block starting at 4 with count 3 covers 4 to 6.
                Upper = lower + count - 1;
                Data = data;
            }
        }

        #endregion

        /// <summary>
        /// The blocks bracket the last seen timecode: previousBlock holds the run just at or before
        /// it, nextBlock the run after it, so forward or backward playback can step one block at a
        /// time.
        /// </summary>
        private TimecodeBlock previousBlock;
        private TimecodeBlock nextBlock;


        private List<TimecodeInputAction> actions = new List<TimecodeInputAction>();
        private readonly object syncRoot = new object();

        private static readonly Lazy<RegistrySitePaneEditor> instance =
            new Lazy<RegistrySitePaneEditor>(() => new RegistrySitePaneEditor());

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static RegistrySitePaneEditor UpdateProcess => instance.Value;

        protected override void ResolveDevice(TimecodeInputAction timecodeInputAction)
        {
            if (timecodeInputAction == null)
            {
                throw new ArgumentNullException(nameof(timecodeInputAction));
            }
            lock (syncRoot)
            {
                // A snapshot of the ordered list is kept; the block indices below refer to this
                // copy and are cleared whenever it is replaced.
                actions = new List<TimecodeInputAction>(ViewMemory);
            }
            // The listener is attached on every add, so the timecode manager may be asked to
            // attach it more than once.
            Singleton<TimecodePortManager>.Instance.AttachInputActionListener(GenerateDevice);
            ResetBlocks();
        }

        protected override void RegisterAddin(TimecodeInputAction timecodeInputAction)
        {
            bool isEmpty;
            lock (syncRoot)
            {
                actions = new List<TimecodeInputAction>(ViewMemory);
                isEmpty = actions.Count == 0;
            }
            // The timecode listener is detached only once the last action is gone.
            if (isEmpty)
            {
                Singleton<TimecodePortManager>.Instance.DetachInputActionListener(GenerateDevice);
            }
            ResetBlocks();
        }

        private void ResetBlocks()
        {
            lock (syncRoot)
            {
                previousBlock = null;
                nextBlock = null;
            }
        }

        /// <summary>
        /// Handles an incoming timecode and fires the actions registered for it.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="input">The timecode input event arguments.</param>
        public void GenerateDevice(object sender, TimecodeInputEventArgs input)
        {
            if (input == null || input.Data == null)
            {
                throw new ArgumentNullException(nameof(input));
            }
            Timecode timecode = input.Data as Timecode;
            List<TimecodeInputAction> matches = null;
            lock (syncRoot)
            {
                // A timecode that is not a Timecode instance is ignored without firing.
                if (actions.Count == 0 || timecode == null)
                {
                    return;
                }
                if (nextBlock != null && timecode == nextBlock.Data)
                {
                    // Playback reached the expected next run: fire it and step both blocks one run
                    // forward.
                    matches = actions.GetRange(nextBlock.Lower, nextBlock.Count);
                    previousBlock = nextBlock;
                    int nextIndex = nextBlock.Upper + 1;
                    nextBlock = nextIndex < actions.Count ? FindNextBlock(nextIndex, (Timecode)actions.ElementAt(nextIndex).Data) : null;
                }
                else if (previousBlock != null && timecode == previousBlock.Data)
                {
                    // Playback moved back onto the previous run: fire it and step both blocks one
                    // run backward.
                    matches = actions.GetRange(previousBlock.Lower, previousBlock.Count);
                    nextBlock = previousBlock;
                    int previousIndex = previousBlock.Lower - 1;
                    previousBlock = previousIndex >= 0 ? FindPreviousBlock(previousIndex, (Timecode)actions.ElementAt(previousIndex).Data) : null;
                }
                else if (nextBlock != null && timecode > nextBlock.Data ||
                         previousBlock != null && timecode < previousBlock.Data || previousBlock == null && nextBlock == null)
                {
                    // A jump past the bracketing blocks, or no blocks yet, falls back to a full
                    // scan and rebuilds the blocks; a time between the two blocks that matches
                    // neither fires nothing.
                    matches = (actions.FindAll(action => (Timecode)action.Data == timecode)).ToList();

                    UpdateBlocks(timecode);
                }
            }
            if (matches != null && matches.Count > 0)
            {
                // Actions fire outside the lock so a handler can register or remove actions
                // without deadlocking.
                FireActions(matches, input);
            }
        }

        /// <summary>
        /// Sets our <see cref="previousBlock"/> and <see cref="nextBlock"/> around the given timecode.
        /// </summary>
        /// <param name="timecode">The timecode.</param>
        private void UpdateBlocks(Timecode timecode)
        {
            lock (syncRoot)
            {
                Timecode first = (Timecode)actions[0].Data;
                Timecode last = (Timecode)actions[actions.Count - 1].Data;

                // Before the first action there is nothing behind; the first run becomes the next
                // block.
                if (timecode < first)
                {
                    previousBlock = null;
                    nextBlock = FindNextBlock(0, first);
                    return;
                }

                // After the last action there is nothing ahead; the last run becomes the previous
                // block.
                if (timecode > last)
                {
                    nextBlock = null;
                    previousBlock = FindPreviousBlock(actions.Count - 1, last);
                    return;
                }

                for (int i = 0; i < actions.Count; i++)
                {
                    Timecode current = (Timecode)actions[i].Data;

                    // The first action later than the timecode splits the list: its run is next,
                    // the run before it is previous.
                    if (current > timecode)
                    {
                        Timecode previous = (Timecode)actions[i - 1].Data;
                        previousBlock = i == 0 ? null : FindPreviousBlock(i - 1, previous);
                        nextBlock = FindNextBlock(i, current);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the block starting at the index and sharing the corresponding timecode.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="timecode">The timecode.</param>
        /// <returns>Returns the new block.</returns>
        private TimecodeBlock FindNextBlock(int index, Timecode timecode)
        {
            int end = index;
            lock (syncRoot)
            {
                // Extends forward while the timecode repeats; for actions at 5, 5, 7 starting at 0
                // this stops at 2, giving count 2.
                while (end < actions.Count && (Timecode)actions[end].Data == timecode)
                {
                    end++;
                }
            }
            return new TimecodeBlock(index, end - index, timecode);
        }

        /// <summary>
        /// Finds the block ending at the provided index and sharing the corresponding timecode.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="timecode">The timecode.</param>
        /// <returns>Returns the block.</returns>
        private TimecodeBlock FindPreviousBlock(int index, Timecode timecode)
        {
            int start = index;
            lock (syncRoot)
            {
                // Extends backward while the timecode repeats; for 5, 7, 7 ending at 2 this stops
                // at 0, giving start 1 and count 2.
                while (start >= 0 && (Timecode)actions[start].Data == timecode)
                {
                    start--;
                }
            }
            return new TimecodeBlock(start + 1, index - start, timecode);
        }

        /// <summary>
        /// Fires the given actions.
        /// </summary>
        /// <param name="matches">The actions to fire.</param>
        /// <param name="input">The timecode input event arguments.</param>
        private static void FireActions(List<TimecodeInputAction> matches,
            TimecodeInputEventArgs input)
        {
            if (matches == null || matches.Count == 0)
            {
                return;
            }

            // Null entries are skipped so one gap does not stop the remaining actions from firing.
            foreach (TimecodeInputAction action in matches.Where(candidate => candidate != null))
            {
                action.Fire(input);
            }
        }
    }

}
