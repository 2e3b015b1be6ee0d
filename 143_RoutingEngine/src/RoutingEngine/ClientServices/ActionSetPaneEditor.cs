namespace RoutingEngine.ClientServices {
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using PRIRORA.Routing.Remote.Querying;
    using PRIRORA.Routing;
    using PRIRORA.Routing.Remote;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;
    using System.Collections.Concurrent;
    using PRIRORA.RoutingEngine.ClientServices.Querying;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Something that offers routing query services.
    /// </summary>
    internal abstract class ActionSetPaneEditor<TQuerySource> : ToolboxEventArgsPaneEditor<TQuerySource, IQueryServiceCallback>, IQueryService
        where TQuerySource : OptionsSetPaneEditor {
        #region Private Types

        /// <summary>
        /// A set of query options.
        /// </summary>
        private class QueryOptions {
            #region Private Instance Fields

            /// <summary>
            /// Fields left unset keep their type defaults. Layers is the only one that starts at
            /// Network.
            /// </summary>
            private PRIRORA.IONet.AddressingScope addressingScope;
            private GroupingMode groupingMode;
            private string[] tags;
            private PRIRORA.IONet.Signals signals;
            private PRIRORA.IONet.Layers layers = PRIRORA.IONet.Layers.Network;
            #endregion Private Instance Fields

            #region Public Instance Properties



            /// <summary>
            /// Gets or sets the current addressing scope.
            /// </summary>
            public PRIRORA.IONet.AddressingScope AddressingScope {
                get { return this.addressingScope; }
                set { this.addressingScope = value; }
            }

            /// <summary>
            /// Gets or sets the results grouping mode.
            /// </summary>
            public GroupingMode GroupingMode {
                get { return this.groupingMode; }
                set { this.groupingMode = value; }
            }

            /// <summary>
            /// Gets or sets the tag filters.
            /// </summary>
            public string[] TagFilters {
                get { return this.tags; }
                set { this.tags = value; }
            }

            /// <summary>
            /// Gets or sets the routing layers.
            /// </summary>
            public PRIRORA.IONet.Layers Layers {
                get { return this.layers; }
                set { this.layers = value; }
            }
            
			/// <summary>
            /// Gets or sets the signals.
            /// </summary>
            public PRIRORA.IONet.Signals Signals {
                get { return this.signals; }
                set { this.signals = value; }
            }

            #endregion Public Instance Properties
        }
        #endregion Private Types

        #region Private Instance Fields

        /// <summary>
        /// Allows querying options to be saved independently for each session.
        /// </summary>
        private readonly Dictionary<int, QueryOptions> sessionIdToQueryOptions
            = new Dictionary<int, QueryOptions>();
        
        #endregion Private Instance Fields

        #region Public Instance Methods and Constructor

        /// <summary>
        /// Instantiates this <see cref="ActionSetPaneEditor{TQuerySource}"/> given a module name and a trace source.
        /// </summary>
        /// <param name="moduleName"></param>
        /// <param name="traceSource"></param>
        protected ActionSetPaneEditor(string moduleName, SeverityTraceSource traceSource) : base(moduleName, traceSource)
        {
            // Intentionally blank.
        }

        /// <summary>
        /// Each setter creates the session's options on first use. Options set before TestStore
        /// runs for that session are applied when it runs; later changes are not pushed to an
        /// already hooked source.
        /// </summary>
        public void SetAddressingScope(PRIRORA.IONet.AddressingScope addressingScope, int sessionId) {
            if (!sessionIdToQueryOptions.ContainsKey(sessionId)) {
                sessionIdToQueryOptions[sessionId] = new QueryOptions();
            }
            sessionIdToQueryOptions[sessionId].AddressingScope = addressingScope;
        }
        
        public void SetResultsGroupingMode(GroupingMode groupingMode, int sessionId) {
            if (!sessionIdToQueryOptions.ContainsKey(sessionId)) {
                sessionIdToQueryOptions[sessionId] = new QueryOptions();
            }
            sessionIdToQueryOptions[sessionId].GroupingMode = groupingMode;
        }

        public void SetTagFilters(string[] tags, int sessionId) {
            if (!sessionIdToQueryOptions.ContainsKey(sessionId)) {
                sessionIdToQueryOptions[sessionId] = new QueryOptions();
            }
            // The array is stored by reference, and so is handed on to the query source as is.
            sessionIdToQueryOptions[sessionId].TagFilters = tags;
        }

        public void SetRoutingLayers(PRIRORA.IONet.Layers layers, int sessionId) {
            if (!sessionIdToQueryOptions.ContainsKey(sessionId)) {
                sessionIdToQueryOptions[sessionId] = new QueryOptions();
            }
            sessionIdToQueryOptions[sessionId].Layers = layers;
        }

        public void SetSignals(PRIRORA.IONet.Signals signals, int sessionId) {
            if (!sessionIdToQueryOptions.ContainsKey(sessionId)) {
                sessionIdToQueryOptions[sessionId] = new QueryOptions();
            }
            sessionIdToQueryOptions[sessionId].Signals = signals;
        }

        /// <summary>
        /// Passes the message on to every subscribed client.
        /// </summary>
        public override void SendMessage(MsgEventArgs message) {
            // Alert the client serviceUsers.
            this.MakeAnnouncement(serviceUser => serviceUser.ProcessMessage(message));
        }
        
        #endregion Public Instance Methods and Constructor
        
        #region Protected Instance Methods
        #region Query Options Execution

        /// <summary>
        /// Override to hook event handlers from the specified querying source object.
        /// </summary>
        /// <param name="querySource">The query source object to override hooks on.</param>
        protected override void TestStore(TQuerySource querySource)
        {
            // Options are looked up by the query source's Id, so the session Id passed to the
            // setters must match that Id.
            QueryOptions currentOptions;
            if (this.sessionIdToQueryOptions.TryGetValue(querySource.Id, out currentOptions)) {
                querySource.AddressingScope = currentOptions.AddressingScope;
                querySource.GroupingMode = currentOptions.GroupingMode;
                querySource.TagFilters = currentOptions.TagFilters;
                querySource.Signals = currentOptions.Signals;
				querySource.Layers = currentOptions.Layers;
            } else {
                // Make sure all of the default values are correct.
                querySource.Layers = PRIRORA.IONet.Layers.Network;
            }

            // Handlers are attached after the options are applied. Each one forwards the event to
            // the subscribed clients. RegisterTemplate detaches exactly these four.
            querySource.nodeLength += this.querySource_RefreshSubjectsAndResults;
            querySource.previousPath += this.querySource_RemoveSubjectsAndResults;
            querySource.optionsHandle += this.querySource_QuerySubjects;
            querySource.timerHeader += this.querySource_AskIfSessionBusy;
        }

        /// <summary>
        /// Override to send queries as subjects are queried.
        /// </summary>
        /// <param name="querySource">The query source object to override hooks on.</param>
        protected override void PrintOptions(TQuerySource querySource) {
            // The subjects are read on the calling thread, before the task starts, so the query
            // uses the subjects as they were at this call.
            SubjectCollection subjects = querySource.ResolvePath;

            // Run the query on another thread.
            Task.Run(() => {
                // Clears with ClearDebugName below. An exception in RunQuery or MakeAnnouncement
                // skips that clear, and the task's exception is never observed here.
                ThreadManager.AddAndSetDebugName("Run query and make announcement");

                DirectoryAttributePaneEditor resultsSource = querySource.BuildImage;
                SubjectAndQueryResults[] queryResults = ActionSetPaneEditor<TQuerySource>
                    .RunQuery(subjects, resultsSource);

                // Alert the client serviceUsers.
                if (queryResults != null)
                {
                    // A null result means nothing was found, and then no announcement is made.
                    this.MakeAnnouncement(serviceUser => serviceUser.HandleQueryResults(
                        subjects, queryResults, querySource.Id));
                }
                ThreadManager.ClearDebugName();
            });
        }

        #endregion Query Options Execution

        /// <summary>
        /// Returns an array of <see cref="SubjectAndQueryResults"/> which contains a
        /// subject and its query results for each subject in the specified
        /// <see cref="SubjectCollection"/>.
        /// </summary>
        /// <param name="subjects">The subjects to query.</param>
        /// <param name="resultsSource">The source of the query results for the subjects.</param>
        /// <returns>An array of <see cref="SubjectAndQueryResults"/> objects.</returns>
        /// <remarks>
        /// If a subject has no results in <paramref name="resultsSource"/>,
        /// then its entry holds an empty result array.
        /// </remarks>
        private static SubjectAndQueryResults[] RunQuery(
            SubjectCollection subjects,
            DirectoryAttributePaneEditor resultsSource)
        {
            // Only Passthrough subjects with at least one entry give one entry per subject. Every
            // other case reports at most the first subject found in resultsSource.
            PriroraAssert.Assert(subjects != null);
            PriroraAssert.Assert(resultsSource != null);

            // Return an array of SubjectQueryResults, containing every subject
            // and their query results, including empty results for those subjects
            // without results.
            if (subjects.Count > 0 && subjects.Style == SubjectStyle.Passthrough) {
                SubjectAndQueryResults[] valuesAndKeys =
                    new SubjectAndQueryResults[subjects.Count];
                // i fills the array in enumeration order. This assumes the enumeration yields
                // exactly Count subjects.
                int i = 0;
                foreach (Subject subject in subjects) {
                    OutlineInfoPaneEditor valueSet = resultsSource.DeployDeployment(subject);
                    if (valueSet != null) {
                        valuesAndKeys[i++] = new SubjectAndQueryResults(
                            subject, SequenceExtensions.ToNewArray<RoutingQueryResult>(valueSet), valueSet.Id);
                    } else {
                        // Subjects with no result set get an empty array and Id 0.
                        valuesAndKeys[i++] = new SubjectAndQueryResults(
                            subject, new RoutingQueryResult[0], 0);
                    }
                }
                return valuesAndKeys;
            }

            // Otherwise return the first subject and its results, if there are any.
            var firstUp = SequenceExtensions.FirstNonDefault<KeyValuePair<Subject, OutlineInfoPaneEditor>>(resultsSource);

            var valueSet = firstUp.Value;
            // If resultsSource has no entries, or its first value is null, this returns null, and
            // the caller then skips the announcement.
            if (valueSet == null) return null;

            // A null key is replaced by a new Subject built from the collection's IOStyle, so
            // clients always get a non-null subject.
            return new SubjectAndQueryResults[]
                {
                    new SubjectAndQueryResults(
                        firstUp.Key ?? new Subject(subjects.IOStyle),
                        SequenceExtensions.ToNewArray<RoutingQueryResult>(valueSet), valueSet.Id)
                };
        }

        /// <summary>
        /// Unregisters the used event handlers from the specified query source.
        /// </summary>
        /// <param name="querySource">The query source object to unhook event handlers on.</param>
        protected override void RegisterTemplate(TQuerySource querySource)
        {
            // The base cleanup runs in finally, so it still happens if removing a handler throws.
            try {
                querySource.nodeLength -= this.querySource_RefreshSubjectsAndResults;
                querySource.previousPath -= this.querySource_RemoveSubjectsAndResults;
                querySource.optionsHandle -= this.querySource_QuerySubjects;
                querySource.timerHeader -= this.querySource_AskIfSessionBusy;
            }
            finally {
                base.RegisterTemplate(querySource);
            }
        }

        #endregion Protected Instance Methods

        #region Private Instance Methods

        private void querySource_RefreshSubjectsAndResults(object source, SubjectsAndQueryResultsEventArgs e) {
            // Alert the IQueryServiceCallbacks.
            this.MakeAnnouncement(service => service.HandleRefreshedResults(e.SubjectsAndQueryResults, e.SessionId));
        }

        private void querySource_RemoveSubjectsAndResults(object source, SubjectsAndQueryResultsEventArgs e) {
            // Alert the IQueryServiceCallbacks.
            this.MakeAnnouncement(service => service.HandleRemovedResults(e.SubjectsAndQueryResults, e.SessionId));
        }

        private void querySource_QuerySubjects(object source, SubjectCollectionEventArgs e) {
            // Alert the IQueryServiceCallbacks.
            var nodeStore = source as MenuItemHelperPaneEditor;
            // Busy and subject events carry no session Id, so the Id is taken from the sender.
            // That only works when the sender is a MenuItemHelperPaneEditor.
            if (nodeStore == null) {
                // This should never happen.
                PriroraAssert.Fail("Cannot determine session.");
                return;
            }
            this.MakeAnnouncement(service => service.HandleRefreshedSubjects(e.Subjects, nodeStore.Id));
        }

        private void querySource_AskIfSessionBusy(object source, BoolValueEventArgs e) {
            // Alert the IQueryServiceCallbacks.
            var callingQueryManager = source as MenuItemHelperPaneEditor;
            if (callingQueryManager == null) {
                // This should never happen.
                PriroraAssert.Fail("Cannot determine session.");
                return;
            }
            this.MakeAnnouncement(service => service.HandleIsSessionBusyChanged(e.BoolValue, callingQueryManager.Id));
        }

        #endregion Private Instance Methods
    }
}
