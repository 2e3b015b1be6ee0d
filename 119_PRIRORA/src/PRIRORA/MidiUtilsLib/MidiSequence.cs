/*
 * Keeps an ordered list of MidiMessage objects that MidiHandler.TxMidiSequence sends front to
 * back. Constructors and Add build and concatenate sequences, sharing the message objects rather
 * than copying them. Equality compares the messages pairwise in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.MidiUtilsLib
{
    public class MidiSequence
    {
        private readonly List<MidiMessage> _msgs;

        public MidiSequence(MidiMessage msg)
        {
            // A null message gives an empty sequence, unlike the two-message constructor, which
            // stores nulls as given.
            _msgs = msg != null ? new List<MidiMessage>() { msg } : new List<MidiMessage>();
        }

        public MidiSequence(MidiMessage firstMsg, MidiMessage secondMsg)
        {
            _msgs = new List<MidiMessage>(2) {firstMsg, secondMsg};
        }

        public MidiSequence(params MidiMessage[] msgs)
        {
            _msgs = msgs.ToList(); // create a list directly from the params.
        }

        public MidiSequence(IEnumerable<MidiMessage> msgs)
        {
            _msgs = msgs.ToList();
        }

        public MidiSequence(MidiSequence firstSequence, MidiSequence secondSequence)
        {
            PriroraAssert.Assert(firstSequence != null && secondSequence != null, "MidiSequence(MidiSequence, MidiSequence) given null sequence.");
            List<MidiMessage> firstList = firstSequence._msgs;
            List<MidiMessage> secondList = secondSequence._msgs;
            // Capacity is preset to the combined count so the two AddRange calls need no regrowth.
            _msgs = new List<MidiMessage>(firstList.Count + secondList.Count);
            _msgs.AddRange(firstList);
            _msgs.AddRange(secondList);
        }

        public MidiSequence(params MidiSequence[] midiSequences)
        {
            _msgs = new List<MidiMessage>();
            foreach (MidiSequence sequence in midiSequences)
            {
                // Null entries are skipped, so new MidiSequence(a, null, b) holds a's messages
                // followed by b's.
                if(sequence != null)
                    _msgs.AddRange(sequence._msgs);
            }
        }

        public MidiSequence()
        {
            _msgs = new List<MidiMessage>();
        }

        public int Count { get { return _msgs.Count;} }

        public IReadOnlyList<MidiMessage> MidiMessages { get { return _msgs; } }

        public void Add(MidiMessage newMsg)
        {
            _msgs.Add(newMsg);
        }

        public void Add(MidiSequence newSequence)
        {
            _msgs.AddRange(newSequence._msgs);
        }

        public override string ToString()
        {
            // Messages are joined by a comma and newline and framed by newlines: messages A and B
            // give "\nA,\nB\n".
            return (_msgs.Count > 0
                ? "\n" + _msgs.Select(msg => msg.ToString()).Aggregate((msgStr1, msgStr2) => msgStr1 + ",\n" + msgStr2) + "\n"
                : "\n<Empty Sequence>\n");
        }

        public override bool Equals(object obj)
        {
            MidiSequence that = obj as MidiSequence;
            return that != null && Equals(that);
        }

        protected bool Equals(MidiSequence other)
        {
            // Counts must match, then each pair is compared in order with the message's own
            // Equals; types without an override, such as NoteOnMessage, match only the same
            // instance.
            return Count == other.Count &&
                   Enumerable.Range(0, Count)
                             .Select(i => _msgs.ElementAt(i).Equals(other._msgs.ElementAt(i)))
                             .All(isEqual => isEqual);
        }

        public override int GetHashCode()
        {
            // Every constructor assigns _msgs, so the 0 branch is not reached through them.
            return _msgs != null ? _msgs.GetHashCodeOfEnumerable() : 0;
        }
    }
}
