namespace PRIRORA.GraphicsAssignerLib
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using AssignerGroups;
    using NetworkTypes;
    using AssignerLib;
    using Severity;
    using PathNumberMapViewer = RalneRen.Platform.PathNumberMapViewer;

    /// <summary>
    /// An assigner function that provides a sorted list of values which are currently displayed on various displays
    /// that use a specific type of "Slave" regularity to select values.    
    /// </summary>
    public class GroupedValuesFunction : AssignerFunction
    {
        /// <summary>
        /// A cache of EventAssignerControl for each connected slave regularity.
        /// </summary>        
        static readonly Dictionary<AssignerRegularity, Dictionary<int, EventAssignerControl>> helperControlsByRegularity = new Dictionary<AssignerRegularity, Dictionary<int, EventAssignerControl>>();
        
        /// <summary>
        /// Start off at the number of 'Slaves' and subtract the number of times the DisplayChanged event has been called. 
        /// </summary>
        int pendingInitialReports = 0;

        /// <summary>
        /// The current connected Regularity which is "watching" / "subscribed" to this function.
        /// </summary>
        readonly AssignerRegularity slaveRegularity;

        /// <summary>
        /// A cache of the display numbers of the slave regulars whose display includes this function.
        /// Primary concern is individual value changes, eg as slaves are added or removed.
        /// </summary>
        readonly Dictionary<int, int> displayNumbers = new Dictionary<int, int>();
        /// <summary>
        /// Guards displayNumbers and pendingInitialReports, which are changed by both the
        /// map-change and the display-change handlers.
        /// </summary>
        readonly object lockObject = new object();
                
        /// <summary>
        /// Creates a new GroupedValuesFunction.
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="regularity">regularity</param>
        /// <param name="regular">regular</param>
        /// <param name="index">index</param>
        /// <param name="originalFunctionName">originalFunctionName</param>
        /// <param name="groupSlaveRegularity">Selects which connected slave regularity to watch.</param>
        public GroupedValuesFunction(string name, AssignerRegularity regularity, int regular, int index, string originalFunctionName, AssignerRegularity groupSlaveRegularity)
            : base(name, regularity, regular, index, DisplayAs.Grid, null, InputValidity.Speed, OutputValidity.LongTrue, DisplayUnits.Off)
        {
            // The helper controls are static and shared by every instance watching the same slave
            // regularity. They are bound to the originalFunctionName of the first instance created
            // for that regularity, and later instances reuse them.
            if (!helperControlsByRegularity.TryGetValue(groupSlaveRegularity, out Dictionary<int, EventAssignerControl> helperControls))
            {
                helperControls = new Dictionary<int, EventAssignerControl>(groupSlaveRegularity.NumRegulars());
                foreach (int connectedSlaveRegular in groupSlaveRegularity.AllRegulars())
                {
                    var eac = new EventAssignerControl("GroupedValueHelperCtl", groupSlaveRegularity, connectedSlaveRegular, 0);
                    // One pseudo control per slave regular carries the original function. Its
                    // display value reports what that slave's display shows.
                    AssignerLib.Assigner.TheAssigner.AssignByName(eac, originalFunctionName, groupSlaveRegularity, connectedSlaveRegular);
                    helperControls[connectedSlaveRegular] = eac;
                }
                helperControlsByRegularity[groupSlaveRegularity] = helperControls;
            }

            slaveRegularity = groupSlaveRegularity;
            // Sending is held back until as many display reports have arrived as there are slave
            // regulars.
            pendingInitialReports = groupSlaveRegularity.NumRegulars();
            PathNumberMapViewer.PathNumMapViewer.TheViewer.MapChanged += OnPathNumberMapChanged;

            foreach (int connectedSlaveRegular in groupSlaveRegularity.AllRegulars())
            {
                // Each instance subscribes to the shared helpers, so one display change reaches
                // every instance watching that regularity.
                helperControls[connectedSlaveRegular].DisplayChanged += OnHelperDisplayChanged;
            }
        }

        /// <summary>
        /// Called when PathNumberMapChanged event occurs.
        /// 
        /// Updates the value cache.
        /// </summary>
        void OnPathNumberMapChanged(object sender, AssignerRegularityEventArgs e)
        {
            // Do we care about this event? Was it from the Regularity we are assigned to?
            if (e.Regularity == slaveRegularity)
            { 
                lock (lockObject)
                {
                    // The keys are snapshotted so values can be rewritten during the loop. Only
                    // regulars already known to show this function are refreshed; new ones arrive
                    // through OnHelperDisplayChanged.
                    foreach (int regular in displayNumbers.Keys.ToArray())
                    {
                        displayNumbers[regular] = PathNumberMapViewer.PathNumMapViewer.TheViewer.
                            GetDisplayNumber(slaveRegularity, regular);
                    }
                }
                // Sent outside the lock.
                SendValues(); ;
            }
        }
   
        /// <summary>
        /// Creates a ValueEventArgs containing the sorted list of unique valid values.
        /// 
        /// Sends the result to the displays.
        /// </summary>
        void SendValues()
        {
            List<int> values;
            lock (lockObject)
            {
                // -1 marks a regular without a display number and is dropped. The set removes
                // duplicates and sorts, e.g. {2:5, 4:-1, 6:5, 8:1} gives [1, 5].
                values = new SortedSet<int>(from value in displayNumbers.Values
                                            where value != -1
                                            select value).ToList();
            }
            SendToDisplays(new IntListValueEventArgs(values));
        }
        
        /// <summary>
        /// Called when a monitored connected slave's display state changes.
        /// 
        /// Updates the value cache.
        /// </summary>
        void OnHelperDisplayChanged(object sender, ValueEventArgs e)
        {
            // The sender is always one of the helper controls subscribed in the constructor.
            int regular = ((EventAssignerControl)sender).Regular;
            var intListArgs = e as IntListValueEventArgs;
            // This function counts as shown on that slave when its own Regular is in the reported
            // list. Any value that is not an int list counts as not shown.
            bool isShown = intListArgs != null && intListArgs.IntListValue.Contains(Regular);

            bool valueChanged = false;
            lock (lockObject)
            {
                // Only a change in shown state alters the cache. Display number changes for
                // regulars already shown come through the map-change handler.
                if (isShown != displayNumbers.ContainsKey(regular))
                {
                    if (isShown)
                    {
                        int displayNumber = PathNumberMapViewer.PathNumMapViewer.TheViewer.GetDisplayNumber(slaveRegularity, regular);
                        displayNumbers[regular] = displayNumber;                        
                    }
                    else
                    {
                        displayNumbers.Remove(regular);
                    }
                    valueChanged = true;
                }

                // Reports are counted, not distinct slaves. With 4 slave regulars, the first three
                // reports send nothing and the fourth always sends, even if nothing changed.
                if (pendingInitialReports > 0)
                {
                    pendingInitialReports--;
                    if (pendingInitialReports > 0)
                    {
                        valueChanged = false;
                    }
                    else
                    {
                        valueChanged = true;
                    }
                }
            }

            if (valueChanged)
            {
                SendValues();
            }
        }
         
        /// <summary>
        /// This function doesn't support external input.
        /// 
        /// (This function is expected to only be assigned to a pseudo control internal to it's program).
        /// </summary>
        protected override void Input(ValueEventArgs e)
        { }
    }
}
