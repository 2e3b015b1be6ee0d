/*
 * Pages through the buses of one wet/dry regularity pair in display-number order, pageSize buses
 * at a time. The page start goes to displays as an int, offset by DryPageOffset for dry buses, and
 * a companion StringDisplayAssignerFunction shows the label and range. Each registered
 * BusPageFunctionGroup is pointed at the bus at its Id.Index within the page. That bus comes from
 * PathNumMapViewer's display-to-regular map, reloaded when the viewer reports a change or the
 * regularity switches. Pages move through int input or EnsureVisible, and both end in
 * DisplayNumberChanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    public class PagingFunction : AssignerFunction, IPagingFunction
    {
        /// <summary>
        /// Added to dry page starts so one int carries both the page and wet/dry state, e.g. dry
        /// start 9 is sent as 10009. Input treats any value from 10000 up as dry.
        /// </summary>
        public const int DryPageOffset  = 10000;


        static readonly SeverityTraceSource SourceObject = new SeverityTraceSource("PagingFunction");

        private readonly List<BusPageFunctionGroup> pageFunctionGroups = new List<BusPageFunctionGroup>();
        private readonly object @lock = new object();

        /// <summary>
        /// Display number to bus regular for currentBusRegularity; GetBusRegularAt looks up
        /// pageStart plus a group's index in it.
        /// </summary>
        private Dictionary<int,int> displayToBusNumberMap;
        private AssignerRegularity currentBusRegularity;
        private readonly AssignerRegularity wetBusRegularity;
        private readonly AssignerRegularity dryBusRegularity;
        /// <summary>
        /// Bus last made visible by EnsureVisible; MapChanged re-centres on it, and paging by input
        /// clears it.
        /// </summary>
        private RegularAndRegularity selectedBusPath;
        private readonly StringDisplayAssignerFunction rangeFunction;
        private readonly int pageSize;
        /// <summary>
        /// First display number of the page. Values below 1 mean no page, so groups get Reserved
        /// and the range text shows "---".
        /// </summary>
        private int pageStart;
        private readonly string assignmentName;
        /// <summary>
        /// Set only when fixedRegularity is true; PerformConditionCheck then refuses any other
        /// regularity.
        /// </summary>
        private readonly AssignerRegularity? fixedClassification;

        public PagingFunction( string name, AssignerRegularity regularity, int regular, int index,
            string label, AssignerRegularity busRegularity, string rangeFunctionName,
            LedColourType funcColour = LedColourType.Off, int pageSize = 1, bool fixedRegularity = false )
            : base( name, regularity, regular, index, DisplayAs.FuncMapping, null, InputValidity.Int, OutputValidity.Int )
        {
            fixedClassification = fixedRegularity ? busRegularity : (AssignerRegularity?)null;
            this.pageSize = pageSize;
            assignmentName = label;
            // Both variants come from ToDry and FromDry, so either one can be passed in, and Dry
            // is true from the start when the dry one is.
            dryBusRegularity = busRegularity.ToDry();
            wetBusRegularity = busRegularity.FromDry();
            currentBusRegularity = busRegularity;
            displayToBusNumberMap = InitDisplayMap( currentBusRegularity );
            PathNumMapViewer.TheViewer.MapChanged += MapChanged;
            rangeFunction = new StringDisplayAssignerFunction( rangeFunctionName, regularity, regular, index,
                    null, new[] { label } );
            // Off leaves both functions on their default colour; any other colour is applied to
            // both.
            if (funcColour != LedColourType.Off)
            {
                SetBaseColour(funcColour, true);
                rangeFunction.SetBaseColour(funcColour, true);
            }
            // The first page starts at display number 1. The range text is sent after it so it
            // reads that start.
            SetPageStart( 1 );
            SendRangeText();
        }

        private void SetPageStart( int baseStart )
        {
            // Only the displays are told here; groups and range text are updated by
            // DisplayNumberChanged.
            pageStart = baseStart;
            SendToDisplays( new IntValueEventArgs( Dry ? baseStart + DryPageOffset : baseStart ) );
        }

        public FunctionId RangeFunctionId { get { return rangeFunction.Id; } }

        /// <summary>
        /// True whenever the current regularity differs from the wet one.
        /// </summary>
        private bool Dry { get { return currentBusRegularity != wetBusRegularity; } }

        private Dictionary<int,int> InitDisplayMap( AssignerRegularity regularity )
        {
            return PathNumMapViewer.TheViewer.GetDisplayToRegular( regularity );
        }

        private void MapChanged( object obj, AssignerRegularityEventArgs args )
        {
            // Changes to other regularities are ignored. After reloading, EnsureVisible keeps the
            // selected bus on the page. A false result means the page did not move, so groups are
            // refreshed here because the buses behind their display numbers may have changed.
            if ( args.Regularity == currentBusRegularity )
            {
                displayToBusNumberMap = InitDisplayMap( currentBusRegularity );
                bool ensured = false;
                if (selectedBusPath != null)
                {
                    ensured = EnsureVisible(selectedBusPath.Regularity, selectedBusPath.Regular);
                }
                if (!ensured)
                {
                    SendPageFunctionGroupUpdate();
                }
            }
        }

        protected override void Input( ValueEventArgs e )
        {
            IntValueEventArgs intarg = e as IntValueEventArgs;
            if(intarg != null)
            {
                // Zero and negative numbers are traced and dropped; the result of
                // UpdateBasedOnDisplayNumber is not used.
                if ( intarg.IntValue > 0 )
                {
                    UpdateBasedOnDisplayNumber( intarg.IntValue );
                }
                else
                {
                    SourceObject.TraceEvent(TraceEventType.Error, 0, "Received input with invalid DisplayNumber {0}", intarg.IntValue);
                }
            }
            else
            {
                SourceObject.TraceEvent(TraceEventType.Error, 0, "Received Input value of unsupported type {0}", e.GetType());
            }
        }

        /// <summary>
        /// Format the name of the range Function
        /// </summary>
        /// <returns>the adjusted name</returns>
        internal string GetAdjustedPageMappingName()
        {
            StringBuilder builder = new StringBuilder();

            // give Indication that Paging is Dry
            if (Dry)
            {
                builder.Append( '*' );
            }
            builder.Append( assignmentName );
            // E.g. dry, label "Aux", pageStart 9 and pageSize 8 give "*Aux 9-16 "; with no page
            // the text is "*Aux---".
            if ( pageStart >= 1 )
            {
                int firstPath = pageStart;
                int lastPath = pageStart + pageSize - 1;

                builder.Append( ' ' ).Append( firstPath ).Append( '-' ).Append( lastPath ).Append( ' ' );
            }
            else
            {
                builder.Append( "---" );
            }

            return builder.ToString();
        }

        private bool GetBusRegularAt( int localIndex, out int busRegular )
        {
            busRegular = -1;
            if ( pageStart < 1 || displayToBusNumberMap == null )
            {
                return false;
            }
            // Group indexes are zero-based within the page: pageStart 9 and index 3 look up
            // display number 12.
            int remoteIndex = localIndex + pageStart;
            return displayToBusNumberMap.TryGetValue( remoteIndex, out busRegular );
        }

        private void SendRangeText()
        {
            rangeFunction.SendToDisplays(new TextValueEventArgs(GetAdjustedPageMappingName()));
        }

        public void RegisterGroup(BusPageFunctionGroup group)
        {
            lock (@lock)
            {
                pageFunctionGroups.Add(group);
            }

            // The new group is updated straight away, outside the lock, so it shows the current
            // page without waiting for the next change.
            SendPageFunctionGroupUpdate(group);
        }

        internal bool PerformConditionCheck(AssignerRegularity busRegularity)
        {
            bool compatible = true;

            // If the dest regularity is same as the input - that's all good - we need to verify its
            // compatibility with the current setting.
            if (currentBusRegularity != busRegularity)
            {
                // A refused regularity leaves the regularity and map untouched and returns false.
                // An accepted one switches both before any page start is sent.
                if (fixedClassification != null && fixedClassification != busRegularity)
                {
                    compatible = false;
                }
                else
                {
                    currentBusRegularity = busRegularity;
                    displayToBusNumberMap = InitDisplayMap(currentBusRegularity);
                }
            }
           
            return compatible;
        }

        private void DisplayNumberChanged( int displayNumber)
        {
            // Order matters: pageStart must be set before groups and range text read it. The
            // regularity must already be switched so Dry picks the right offset.
            SetPageStart( displayNumber );
            SendPageFunctionGroupUpdate();
            SendRangeText();
        }
        private bool UpdateBasedOnDisplayNumber(int displayNumber)
        {
            // first clear the selected bus path, otherwise, a later EnsureVisible call might undo what this call is doing.
            selectedBusPath = null;

            AssignerRegularity busRegularity;
            // E.g. 10005 becomes dry display 5, while 5 stays wet display 5.
            if (displayNumber < DryPageOffset)
            {
                busRegularity = wetBusRegularity;
            }
            else
            {
                displayNumber -= DryPageOffset;
                busRegularity = dryBusRegularity;
            }

            // An out-of-range number for the chosen regularity returns false before any other
            // state changes; only the cleared selection remains.
            if (displayNumber < busRegularity.Min() || displayNumber > busRegularity.Max())
            {
                return false;
            }

            if (!PerformConditionCheck(busRegularity))
            {
                // clash between dest types - this input is not for us
                return false;
            }

            // The number becomes the page start as it is, not aligned to pageSize as EnsureVisible
            // does.
            DisplayNumberChanged( displayNumber );

            return true;
        }

        private void SendPageFunctionGroupUpdate( BusPageFunctionGroup pageFunctionGroup )
        {
            int busIndex = pageFunctionGroup.Id.Index;
            int busRegular;
            if ( GetBusRegularAt( busIndex, out busRegular ) )
            {
                pageFunctionGroup.NavigateBuilder( currentBusRegularity, busRegular );
            } 
            else
            {
                // No bus at this position, so the group is sent Reserved and -1.
                pageFunctionGroup.NavigateBuilder( AssignerRegularity.Reserved, -1 );
            }
        }

        private void SendPageFunctionGroupUpdate()
        {
            int count;
            lock ( @lock )
            {
                // Allow the insertion of new PageAssignmentGroups while iterating over the list
                // Don't care about which groups are added.
                count = pageFunctionGroups.Count;
            }
            // Only the first count groups are updated. The list is only appended to, so indexes
            // below count stay valid, and NavigateBuilder runs outside the lock.
            for (int i = 0; i < count; i++)
            {
                BusPageFunctionGroup pageFunctionGroup;
                lock ( @lock )
                {
                    pageFunctionGroup = pageFunctionGroups[ i ];
                }
                SendPageFunctionGroupUpdate( pageFunctionGroup );
            }
        }

        public bool EnsureVisible( AssignerRegularity busRegularity, int busRegular )
        {
            bool dirty = false;
            bool regularityCompatible = true;

            // Only this function's wet or dry regularity is accepted; anything else is traced and
            // returns false.
            if ( busRegularity != wetBusRegularity && busRegularity != dryBusRegularity )
            {
                SourceObject.TraceEvent( TraceEventType.Error, 0,
                "EnsureVisible called on {0} with invalid regularity {1}", Id, busRegularity );
                return false;
            }

            // A regularity switch counts as a change even if the start ends up the same, so
            // displays get the new offset.
            if ( busRegularity != currentBusRegularity )
            {
                regularityCompatible = PerformConditionCheck( busRegularity );
                dirty = true;
            }
            if ( regularityCompatible )
            {
                int displayNumber = PathNumMapViewer.TheViewer.GetDisplayNumber( busRegularity, busRegular );
                int newStart;
                if ( displayNumber != -1 )
                {
                    // Aligns to page boundaries: pageSize 8 and display 11 give ((11-1)/8)*8+1 =
                    // 9.
                    newStart = ( ( displayNumber - 1 ) / pageSize ) * pageSize + 1;
                    selectedBusPath = new RegularAndRegularity( busRegularity, busRegular );
                }
                else
                {
                    // Bus not in the map: single-bus paging goes to 0, showing no page, while
                    // larger pages stay where they are.
                    newStart = pageSize == 1 ? 0 : pageStart;
                    selectedBusPath = null;
                }
                // Returns true only when DisplayNumberChanged ran; MapChanged relies on false
                // meaning the groups still need refreshing.
                if (dirty || newStart != pageStart)
                {
                    DisplayNumberChanged( newStart );
                    return true;
                }               
            }
            return false;
        }

        string IPagingFunction.IdString()
        {
            return Id.ToString();
        }
    }
}
