/*
 * Keeps one selection block per name, location and index, each owning a set of SelectionFunctions,
 * and tracks one of them as current. Each block mirrors that choice over a per-locality control
 * assigned to "<name>.SelectedRegular". GetBlock creates blocks lazily in a shared, locked
 * registry. The block's GetSelectedFunction creates functions lazily, keyed by a hashed
 * FunctionId. A selection from a function's OnSelect callback deselects the previous current,
 * records the new one and sends its regularity and regular through the control. A value arriving
 * on the control only updates current, without sending, and a prepare event resends the current
 * selection.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;
using System.Text;
using System;

namespace PRIRORA.GraphicsAssignerLib
{
    public class FxSlotSelectionBlock
    {

        /// <summary>
        /// Registry of all blocks, keyed by the concatenated name, location and index built in
        /// GetBlock; it is only touched inside lock(groups).
        /// </summary>
        static private readonly Dictionary<string, FxSlotSelectionBlock> groups = new Dictionary<string, FxSlotSelectionBlock>();

        /// <summary>
        /// Functions of this block keyed by the 64-bit hash of their FunctionId, so one instance
        /// exists per regularity, regular and index.
        /// </summary>
        private readonly Dictionary<ulong,SelectionFunction> functions = new Dictionary<ulong, SelectionFunction>();
        private readonly AutoEventAssignerControl control;
        /// <summary>
        /// The function last selected, or null before any selection; OnFunctionSelect and
        /// OnSelectedRegularChanged both deselect the old one before replacing it.
        /// </summary>
        private SelectionFunction current;
        private readonly string name;
        private readonly AssignerFunctionLocation location;
        /// <summary>
        /// Used as the assignment index and inside every function name; GetBlock passes its index
        /// argument here.
        /// </summary>
        private readonly int forwardLog;

        private FxSlotSelectionBlock( string name, AssignerFunctionLocation location, int forwardLog )
        {
            this.name = name;
            this.location = location;
            this.forwardLog = forwardLog;

            //PER_Locality
            control = new AutoEventAssignerControl( "SelectionBlockCtrl", AssignerRegularity.PerLocality, 0, 0 );

            control.DisplayChanged += OnSelectedRegularChanged;
            control.PrepareChanged += OnPrepareChanged;

            // The control exchanges the selection as a RegularityRegularValueEventArgs under the
            // BusFaderControl assignment at forwardLog, on this block's location.
            AssignerLib.Assigner.TheAssigner.AssignByName( control, name + ".SelectedRegular",
                                    AssignerRegularity.BusFaderControl, 0, forwardLog, location );
        }

        private void OnPrepareChanged( object obj, PrepareEventArgs args )
        {
            // Nothing is sent before a selection has been made.
            if ( current != null )
            {
                control.Send( new RegularityRegularValueEventArgs( current.Regularity, current.Regular ) );
            }
        }

        private void OnSelectedRegularChanged( object obj, ValueEventArgs args )
        {
            RegularityRegularValueEventArgs reg = args as RegularityRegularValueEventArgs;
            if ( reg != null )
            {
                // Reserved carries no selection and leaves current unchanged. Otherwise the
                // function is fetched or created with select set, and unlike OnFunctionSelect
                // nothing is sent back over the control.
                if (reg.Regularity != AssignerRegularity.Reserved)
                {
                    SelectionFunction func = GetSelectedFunction( reg.Regularity, reg.Regular, forwardLog, true );
                    if (current != func)
                    {
                        if (current != null)
                        {
                            current.Selected = false;
                        }
                        current = func;
                    }
                }
            }
        }

        public SelectionFunction GetSelectedFunction( AssignerRegularity regularity,
            int regular, int index, bool select )
        {
            // Every function of a block gets the same name, e.g. name Fx, forwardLog 0 and a
            // location printing as Server give "Selected(Fx,Server,0)". Only regularity, regular
            // and index set the ids apart.
            String name = new StringBuilder( "Selected(" ).Append( this.name ).Append( ',' )
                .Append( location.ToString() ).Append( ',' ).Append( forwardLog ).Append( ')' ).ToString();
            ulong id = new FunctionId( name, regularity, regular, index ).HashU64;
            if (!functions.ContainsKey(id))
            {
                SelectionFunction function = new SelectionFunction( name,
                                regular,
                                regularity,
                                index,
                                select );
                // Subscribing once, at creation, routes each later selection of this function
                // through OnFunctionSelect.
                function.OnSelect += OnFunctionSelect;
                functions.Add( id, function );
            }

            // With select false an existing function is returned as is, so a plain lookup does not
            // change its selection.
            if (select)
            {
                functions[ id ].Selected = true;
            }

            return functions[ id ];
        }

        private void OnFunctionSelect( SelectionFunction func, bool state )
        {
            // Only a true state acts, and deselection is left to the selection of the next
            // function. The send happens even when func is already current.
            if ( state )
            {
                if (current != func)
                {
                    if (current != null)
                    {
                        current.Selected = false;
                    }
                    current = func;
                }

                control.Send(new RegularityRegularValueEventArgs(func.Regularity, func.Regular));
            }
        }

        public static FxSlotSelectionBlock GetBlock( string name,
            AssignerFunctionLocation location, int index )
        {
            // The key is concatenated without separators, e.g. name "Fx", location Server and
            // index 2 give "FxServer2". The index also becomes the new block's forwardLog.
            String blockName = new StringBuilder( name ).Append(location).Append(index).ToString();
            FxSlotSelectionBlock block = null;

            // Lookup and insert happen under one lock, so concurrent callers asking for the same
            // key share a single block.
            lock (groups)
            {
                if (!groups.TryGetValue( blockName, out block ))
                {
                    block = new FxSlotSelectionBlock( name, location, index );
                    groups.Add( blockName, block );
                }
            }

            return block;
        }
        /// <summary>
        /// The selection function of a slot at index 0, in the block at the server (026's go-to-effect-racks switches).
        /// </summary>
        public static SelectionFunction GetSelectedFunction( String assignmentName, AssignerRegularity regularity, int regular )
        {
            return GetSelectedFunction( assignmentName, regularity, regular, 0, AssignerFunctionLocation.Server );
        }

        public static SelectionFunction GetSelectedFunction( String assignmentName, AssignerRegularity regularity,
            int regular, int index, AssignerFunctionLocation location )
        {
            FxSlotSelectionBlock block = GetBlock( assignmentName, location, index );

            // select is false, so fetching a function this way never marks it selected.
            return block.GetSelectedFunction( regularity, regular, index,  false);
        }
    }
}
