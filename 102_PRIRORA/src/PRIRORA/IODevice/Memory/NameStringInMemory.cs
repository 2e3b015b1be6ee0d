/*
 * Keeps a name string in device memory in step with an INameable object, in whichever direction
 * CanBeWrittenTo allows. When the block is writable, the nameable is the source: each name change
 * is converted to words and written to memory, and changes arriving from memory are overwritten
 * with the current name. When it is not writable, memory is the source: incoming words are decoded
 * and assigned to the nameable's Name through SetName. currentWords and stringFromMemory are
 * shared between these paths under memoryLock. Each update that reaches memory from the nameable
 * side also raises ValueUpdated.
 */
#region Using directives

using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;

#endregion

namespace PRIRORA.IODevice.Memory
{
    public class NameStringInMemory: BlockOfMemory
    {
        /// <summary>
        /// Supplies the name that SetName assigns when the caption fails IsValid; its result is
        /// assigned without being checked again.
        /// </summary>
        public delegate string NullOrWhiteSpaceFallback();

        #region Fields

        private INameable nameable;
        private readonly object nameableLock = new object();
        /// <summary>
        /// Words last read from or written to memory, compared with a new conversion so unchanged
        /// names are not written again; guarded by memoryLock.
        /// </summary>
        private readonly ushort[] currentWords;
        private readonly ushort wordCount;
        /// <summary>
        /// Decoded text of the memory words, assigned to the nameable whenever memory is the
        /// source.
        /// </summary>
        private string stringFromMemory = string.Empty;
        private readonly object memoryLock = new object();
        private StringWriteStyles writeStyle;
        private NullOrWhiteSpaceFallback fallback;
        private EventHandler<ParameterValueEventArgs<string>> valueUpdated;

        #endregion

        #region Construction

        /// <summary>
        /// Reads maxWords words at the block's address once. No nameable is attached yet, so
        /// nothing is written until NameableObject is set.
        /// </summary>
        public NameStringInMemory(IContext context, uint localAddress, ushort maxWords)
            : base(context, localAddress)
        {
            // Without Pad or NoTruncate flags, a name too long for MaxWords is cut to fit rather
            // than rejected.
            WriteStyle = StringWriteStyles.Truncate;
            wordCount = maxWords;

            currentWords =
                context.MemoryReader.ReadMemory(LocalAddress, wordCount);
            stringFromMemory = context.MemoryReader.ConvertWordsToString(currentWords);
        }

        #endregion

        #region Properties

        public override ushort MaxWords => wordCount;

        public StringWriteStyles WriteStyle
        {
            get => writeStyle;
            set => writeStyle = value;
        }

        public INameable NameableObject
        {
            get
            {
                lock (nameableLock) return nameable;
            }
            set
            {
                lock (nameableLock)
                {
                    // Assigning the same object again returns here, so memory is not touched and
                    // ValueUpdated is not raised.
                    if (ReferenceEquals(nameable, value)) return;

                    if (nameable != null)
                        nameable.NameChanged -= OnNameChanged;

                    nameable = value;

                    if (nameable != null)
                        nameable.NameChanged += OnNameChanged;
                }

                // Runs outside nameableLock because Value takes that lock again. When the new
                // object is null, Value is empty.
                UpdateMemory(Value);
                OnValueUpdated(new ParameterValueEventArgs<string>(Value));
            }
        }

        public NullOrWhiteSpaceFallback Fallback
        {
            get => fallback;
            set => fallback = value;
        }

        public string Value => NameableObject is INameable theNameable ? theNameable.Name : string.Empty;

        #endregion

        #region Events

        private void ClearWords()
        {
            for (var index = 0; index < currentWords.Length; index++)
                currentWords[index] = 0;
        }

        /// <summary>
        /// Value is read once, so the memory update and the event carry the same string even if the
        /// name changes in between.
        /// </summary>
        private void OnNameChanged(object sender, NameChangedEventArgs e)
        {
            var value = Value;
            UpdateMemory(value);
            OnValueUpdated(new ParameterValueEventArgs<string>(value));
        }

        #endregion

        #region Base implementations

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // The handlers are cleared before NameableObject is set to null, so the update
                    // that this triggers raises no event to old subscribers.
                    valueUpdated = null;
                    NameableObject = null;
                    Fallback = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion

        #region Misc methods

        /// <summary>
        /// Only a writable block accepts a requested name; otherwise memory decides the name and
        /// this returns false.
        /// </summary>
        public bool RequestSet(string value)
        {
            if (!CanBeWrittenTo) return false;

            return SetName(value);
        }

        /// <summary>
        /// Returns false when no nameable is attached, or when the caption is invalid and no
        /// fallback exists. For example, an empty caption with a fallback assigns the fallback's
        /// result.
        /// </summary>
        private bool SetName(string caption)
        {
            var setter = NameableObject;

            if (setter == null)
                return false;

            string valueToSet;

            if (IsValid(caption))
                valueToSet = caption;
            else
            {
                var fallbackMethod = Fallback;

                if (fallbackMethod == null)
                    return false;

                valueToSet = fallbackMethod();
            }

            setter.Name = valueToSet;

            return true;
        }

        /// <summary>
        /// Writable blocks push the caption to memory; read-only blocks pull stringFromMemory into
        /// the nameable instead.
        /// </summary>
        private void UpdateMemory(string caption)
        {
            if (CanBeWrittenTo)
            {
                ushort[] theWords = null;
                // A null Context gives null, which the ?? operator turns into true, so that case
                // is handled as a failed conversion.
                if (!Context?.MemoryReader.ConvertStringToWords(caption, MaxWords, WriteStyle, out theWords) ??
                    true)
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, "Failed to convert \"{0}\" to words", caption);
                    return;
                }

                lock (memoryLock)
                {
                    if (!AreDifferent(currentWords, theWords))
                    {
                        Trace.TraceEvent(TraceEventType.Verbose, 0,
                            "No difference between current value \"{0}\" and what should be in memory already", caption);
                        return;
                    }

                    if (!MemoryWriter?.WriteStringToMemory(LocalAddress, caption, MaxWords, WriteStyle) ?? true)
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0, "Failed to write name string \"{0}\" to memory",
                            caption);
                        return;
                    }

                    // Clearing first zeroes any trailing words when the conversion is shorter than
                    // currentWords. For example, 2 converted words in a 4-word buffer leave words
                    // 2 and 3 at zero.
                    ClearWords();
                    Array.Copy(theWords, 0,
                        currentWords, 0, Math.Min(theWords.Length, currentWords.Length));
                }
            }
            else
            {
                SetName(stringFromMemory);
            }
        }

        #endregion

        #region Memory handling

        /// <summary>
        /// Merges words from the window into this block from localAddress onwards and returns how
        /// many words it took. For example, with LocalAddress 100 and MaxWords 8, localAddress 103
        /// gives offset 3 and takes at most 5 words.
        /// </summary>
        public sealed override ushort HandleMemoryChanged(MemoryWindow memoryWindow, uint localAddress)
        {
            if (localAddress < LocalAddress)
                throw new ArgumentException("Local address is below the memory range of this object",
                    nameof(localAddress));

            var memoryOffset = (ushort)(localAddress - LocalAddress);

            if (memoryOffset >= MaxWords)
                throw new ArgumentException("Local address is above the memory range of this object",
                    nameof(localAddress));

            var wordsLeft = (ushort)(MaxWords - memoryOffset);
            var numWords = memoryWindow.Take(wordsLeft, out var newData);

            if (numWords == 0)
                throw new ApplicationException();

            var theNewWords = newData.GetWords().ToArray();
            var setInMemory = false;

            lock (memoryLock)
            {
                // The merge is done on a clone, so currentWords changes only on the read-only
                // path.
                var theWords = (ushort[])currentWords.Clone();
                Array.Copy(theNewWords, 0L, theWords, memoryOffset, numWords);

                if (CanBeWrittenTo)
                {
                    // On a writable block, an outside change to the memory is undone by writing
                    // the current Value back.
                    if (AreDifferent(theWords, currentWords))
                        MemoryWriter?.WriteStringToMemory(LocalAddress, Value, MaxWords, WriteStyle);
                }
                else
                {
                    ClearWords();

                    Array.Copy(theWords, 0,
                        currentWords, 0, currentWords.Length);

                    setInMemory = true;
                }

                // stringFromMemory is refreshed on both paths, from the merged words.
                if (MemoryReader != null)
                    stringFromMemory = MemoryReader.ConvertWordsToString(theWords);
            }

            // SetName runs after the lock is released.
            if (setInMemory) SetName(stringFromMemory);

            return (ushort)numWords;
        }

        #endregion

        #region Object overrides

        public override string ToString()
            => $"\"{Value}\", max words: {MaxWords}, setter: \"{NameableObject}\"";

        #endregion

        #region Events

        public event EventHandler<ParameterValueEventArgs<string>> ValueUpdated
        {
            add
            {
                EventHandler<ParameterValueEventArgs<string>> theHandler;
                EventHandler<ParameterValueEventArgs<string>> newHandler;

                // This loop retries Delegate.Combine until no other thread has replaced the
                // handler between the read and the CompareExchange.
                do
                {
                    theHandler = valueUpdated;
                    newHandler = (EventHandler<ParameterValueEventArgs<string>>)Delegate.Combine(theHandler, value);
                } while (Interlocked.CompareExchange(ref valueUpdated, newHandler, theHandler) !=
                         theHandler);
            }
            remove
            {
                EventHandler<ParameterValueEventArgs<string>> theHandler;
                EventHandler<ParameterValueEventArgs<string>> newHandler;

                do
                {
                    theHandler = valueUpdated;
                    newHandler = (EventHandler<ParameterValueEventArgs<string>>)Delegate.Remove(theHandler, value);
                } while (Interlocked.CompareExchange(ref valueUpdated, newHandler, theHandler) !=
                         theHandler);
            }
        }

        protected internal void OnValueUpdated(ParameterValueEventArgs<string> e) =>
            valueUpdated?.Invoke(this, e);

        #endregion

        #region Class methods

        /// <summary>
        /// Requires at least one character other than NUL. For example, "\0\0" is invalid and "a\0"
        /// is valid.
        /// </summary>
        public static bool IsValid(string value)
        {
            return !string.IsNullOrEmpty(value) && value.Any(c => c != '\0');
        }

        #endregion
    }
}
