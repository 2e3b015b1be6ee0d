namespace PRIRORA.TalbeVik
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;

    using global::TalbeVik;

    using PRIRORA.UtilsLib;

    /// <summary>
    /// An initialisation section consisting of a named collection of initialisation actions
    /// which can appear before or after the named initialisation sections.
    /// </summary>
    public class InitSection : IPerformsInit
    {
        #region Constructors

        /// <summary>
        /// Create an initialisation section to perform some initialisation
        /// </summary>
        /// <param name="name">name of this action, bound by brackets in configuration files, used by other actions to register before/after themselves with reference to this name.</param>
        /// <param name="onSeparateThread">action performed on new thread if true. Default false. </param>
        public InitSection(string name, bool onSeparateThread = false)
        {
            this.name = name;
            this.onSeparateThread = onSeparateThread;
        }

        /// <summary>
        /// Create an initialisation section that does not start by itself (startImmediately false, as the front panel
        /// (025) makes its mid-end section): it runs where it is added to another section.
        /// </summary>
        public InitSection(string name, bool startImmediately, bool onSeparateThread = false)
            : this(name, onSeparateThread)
        {
            PriroraAssert.Assert(!startImmediately, "An initialisation section runs where it is added to another section");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get the name of the initialiser.
        /// </summary>
        public string Name => name;

        /// <summary>
        /// Get whether this initialiser will run on separate thread.
        /// </summary>
        public bool OnSeparateThread => onSeparateThread;

        #endregion

        #region Methods

        /// <summary>
        /// Add an IInitEntry immediately before nextEntry.
        /// </summary>
        /// <param name="nextEntryName">Name of IPerformsInit before which this one will be added.</param>
        /// <param name="entry">IPerformsInit to add.</param>
        public void AddBefore(string nextEntryName, IPerformsInit entry)
        {
            // FindByName returns the first entry with that name, so with duplicate names only the
            // first is used.
            var node = this.initialisationList.FindByName(nextEntryName);
            if (node != null)
            {
                this.initialisationList.AddBefore(node, entry);
            }
            else
            {
                // A missing anchor only asserts; the entry is not added and nothing is thrown.
                PriroraAssert.Assert(false, "Could not find entry with name '" + nextEntryName + "' to add before.");
            }
        }

        /// <summary>
        /// Add an IInitEntry immediately before nextEntry.
        /// </summary>
        /// <param name="nextEntry">IPerformsInit before which this one will be added.</param>
        /// <param name="entry">IPerformsInit to add.</param>
        public void AddBefore(IPerformsInit nextEntry, IPerformsInit entry)
        {
            // LinkedList.Find compares with Equals and returns the first match.
            var node = this.initialisationList.Find(nextEntry);
            if (node != null)
            {
                this.initialisationList.AddBefore(node, entry);
            }
            else
            {
                PriroraAssert.Assert(false, $"Could not find entry '{nextEntry}' to add before.");
            }
        }

        /// <summary>
        /// Add an IInitEntry immediately after prevEntryName.
        /// </summary>
        /// <param name="prevEntryName">Name of IPerformsInit after which this one will be added.</param>
        /// <param name="entry">IPerformsInit to add.</param>
        public void AddAfter(string prevEntryName, IPerformsInit entry)
        {
            var node = this.initialisationList.FindByName(prevEntryName);
            if (node != null)
            {
                this.initialisationList.AddAfter(node, entry);
            }
            else
            {
                PriroraAssert.Assert(false, "Could not find entry with name '" + prevEntryName + "' to add after.");
            }
        }

        /// <summary>
        /// Add an IInitEntry immediately after prevEntry.
        /// </summary>
        /// <param name="prevEntry">IPerformsInit after which this one will be added.</param>
        /// <param name="entry">IPerformsInit to add.</param>
        public void AddAfter(IPerformsInit prevEntry, IPerformsInit entry)
        {
            var node = this.initialisationList.Find(prevEntry);
            if (node != null)
            {
                this.initialisationList.AddAfter(node, entry);
            }
            else
            {
                PriroraAssert.Assert(false, $"Could not find entry '{prevEntry}' to add after.");
            }
        }

        /// <summary>
        /// Add to head of initialisationList.
        /// </summary>
        /// <param name="entry">IPerformsInit to add.</param>
        public void AddFirst(IPerformsInit entry)
        {
            this.initialisationList.AddFirst(entry);
        }

        /// <summary>
        /// Add to tail of initialisationList.
        /// </summary>
        /// <param name="entry">IPerformsInit to add.</param>
        public void AddLast(IPerformsInit entry)
        {
            this.initialisationList.AddLast(entry);
        }

        /// <summary>
        /// Add final element of initialisaion, to always run regardless of exceptions.
        /// </summary>
        /// <param name="entry">IPerformsInit to add.</param>
        public void AddFinal(IPerformsInit entry)
        {
            // A second final entry asserts and then replaces the first one.
            if (this.finalEntry != null)
            {
                PriroraAssert.Assert(false, "Already have a final entry of '" + this.finalEntry.Name + "'.");
            }

            this.finalEntry = entry;
        }

        /// <summary>
        /// Get nested initialisation section by name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public InitSection GetInitSection(string name)
        {
            // Depth-first search over nested sections in list order; the first match wins, and
            // only InitSection children are searched.
            foreach (var section in this.initialisationList.OfType<InitSection>())
            {
                if (section.Name == name)
                {
                    return section;
                }
                else
                {
                    // recurse
                    var withinSectionInitSection = section.GetInitSection(name);
                    if (withinSectionInitSection != null)
                    {
                        return withinSectionInitSection;
                    }
                }
            }

            return null;
        }

        #endregion

        #region IPerformsInit Members

        /// <summary>
        /// Performs the initialisation on this element
        /// and iterates all child initialisation elements in turn.
        /// </summary>
        public void PerformInit(InitParameters parameters)
        {
            if (this.OnSeparateThread)
            {
                // Run on new thread
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("InitSection: " + this.Name);
                        this.PerformInitWithFinal(parameters);
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            else
            {
                // Run on this thread
                PerformInitWithFinal(parameters);
            }
        }

        /// <summary>
        /// Output the contents of this initialisation section.
        /// </summary>
        /// <param name="stringBuilder">destination</param>
        /// <param name="prefix">a string to prepend to all lines</param>
        public void Print(StringBuilder stringBuilder, string prefix = "")
        {
            stringBuilder.Append(prefix).Append(this.Name).Append(this.OnSeparateThread ? " (on separate thread)" : "").AppendLine(":");
            
            // Children are indented four spaces further than their section.
            string newPrefix = prefix + "    ";
            foreach (IPerformsInit element in this.initialisationList)
            {
                element.Print(stringBuilder, newPrefix);
            }

            // The final entry is printed after the list, under its own heading.
            if (this.finalEntry != null)
            {
                stringBuilder.Append(prefix).Append(this.Name).AppendLine(" finally:");
                this.finalEntry.Print(stringBuilder, newPrefix);
            }
        }

        #endregion
        
        /// <summary>
        /// Perform the initialisation on this element
        /// and iterate all child initialisation elements in turn.
        /// </summary>
        /// <param name="parameters"></param>
        private void PerformInitWithFinal(InitParameters parameters)
        {
            try
            {
                this.PerformInitOnElements(parameters);
            }
            catch (System.Exception exception)
            {
                // A failure stops the remaining elements; the final entry still runs before the
                // exception continues out.
                PriroraAssert.Assert(false, $"InitSection '{this.Name}': Initialisation failed with {exception}");
                throw;
            }
            finally
            {
                try
                {
                    if (this.finalEntry != null)
                    {
                        // If the final entry throws after an earlier failure, its exception
                        // replaces the earlier one.
                        this.finalEntry.PerformInit(parameters);
                    }
                }
                catch (System.Exception exception)
                {
                    PriroraAssert.Assert(false, $"InitSection '{this.Name}': Initialisation finally failed with {exception}");
                    throw;
                }
            }
        }

        /// <summary>
        /// Calls PerformInit on each initialisation element in the list.
        /// </summary>
        /// <param name="parameters"></param>
        private void PerformInitOnElements(InitParameters parameters)
        {
            // A list changed while it is running makes the enumerator throw
            // InvalidOperationException.
            foreach (IPerformsInit element in this.initialisationList)
            {
                element.PerformInit(parameters);
            }
        }

        #region Data Members

        /// <summary>
        /// List to store initialisation actions.
        /// </summary>
        private readonly LinkedList<IPerformsInit> initialisationList = new LinkedList<IPerformsInit>();

        /// <summary>
        /// name of this section of initialisation
        /// </summary>
        private readonly string name;

        /// <summary>
        /// If true runs initialisation on new thread, otherwise same thread.
        /// </summary>
        private readonly bool onSeparateThread = false;

        /// <summary>
        /// Initialisation to run last in all cases
        /// </summary>
        private IPerformsInit finalEntry;
        
#endregion
    }
}
