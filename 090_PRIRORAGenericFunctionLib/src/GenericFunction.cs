/*
 * Holds one function's value in three forms: ungrouped (its own setting), display (what its
 * control shows after grouping) and current (display plus ApplyUndisplayedVcaGrouping). These
 * values pass through the attached assigner function, storage and grouping. AssignerInput routes
 * automation and reset requests, or asks the assigner for a desired value. SetValue first lets the
 * grouping set other functions, then converts the display value to an ungrouped one, and
 * SetUngroupedValue restricts, groups, stores and notifies. ApplyDisplayValue limits a new display
 * value, applies the undisplayed grouping, refreshes the hardware and updates the assigner.
 * SetFunctions must run before any of this, because these paths dereference the three attached
 * objects.
 */
namespace PRIRORA.GenericFunctionLib {
    using System;
    using System.Diagnostics;
    using System.Text;

    using CmdInterp;

    using NetworkTypes;
    using Severity;
    using UtilsLib;

    //
    // GenericFunction
    // Base class for a function that can be linked to one or more assignable controls.
    // It holds the function's initial value and its current ungrouped, display and grouped values,
    // together with the assigner function, storage and grouping attached to it.
    //
    public abstract class GenericFunction 
    {
        /// <summary>
        /// InhibitAll is the bitwise OR of the other two (1 | 2 = 3), so each inhibit can be tested
        /// as its own bit.
        /// </summary>
        public enum LinkingInhibits : byte
        {
            NoInhibits = 0,
            InhibitTrigger = 1, // Can't trigger an assigner network attached to this function
            InhibitRespond = 2, // Can't respond to assigner networks attached to this function
            InhibitAll = 3      // Both of the above
        };

        /// <summary>
        /// Receives the lockout information trace from SetValue and the error trace from
        /// SwapGenericGrouping.
        /// </summary>
        static readonly SeverityTraceSource  traceSource = new SeverityTraceSource( "GenericFunction" );

        // The display units an assigner function gets when its maker names none.
        public const DisplayUnits DefaultDisplayUnits = DisplayUnits.Default;

        private GenericAssignerFunction  genericAssignerFunction;
        /// <summary>
        /// Null until SetFunctions runs. ToString handles the null case, but most other members
        /// dereference this value directly.
        /// </summary>
        public GenericAssignerFunction GenericAssignerFunction
        {
            get
            {
                return this.genericAssignerFunction;
            }
            private set
            {
                this.genericAssignerFunction = value;
            }
        }

        private GenericStorage  genericStorage;
        public GenericStorage GenericStorage
        {
            get
            {
                return this.genericStorage;
            }
            private set
            {
                this.genericStorage = value;
            }
        }

        private GenericGrouping  genericGrouping;
        /// <summary>
        /// After SetFunctions, this is replaced only through SwapGenericGrouping.
        /// </summary>
        public GenericGrouping GenericGrouping
        {
            get
            {
                return this.genericGrouping;
            }
            private set
            {
                this.genericGrouping = value;
            }
        }

        // The current value of the function before grouping is applied.
        private ValueEventArgs  currentUngroupedValue;
        /// <summary>
        /// After construction, this is written only by SetUngroupedValue and StoreUngroupedValue,
        /// and always after RestrictValue.
        /// </summary>
        internal ValueEventArgs CurrentUngroupedValue
        {
            get
            {
                return this.currentUngroupedValue;
            }
            private set
            {
                this.currentUngroupedValue = value;
            }
        }

        // The current value the control should be displaying.
        private ValueEventArgs  currentDisplayValue;
        /// <summary>
        /// After construction, this is set only in ApplyDisplayValue, after both RestrictValue and
        /// LimitOutputValue.
        /// </summary>
        internal ValueEventArgs CurrentDisplayValue
        {
            get
            {
                return this.currentDisplayValue;
            }
            private set
            {
                this.currentDisplayValue = value;
            }
        }

        // The current value with undisplayed grouping applied.
        private ValueEventArgs  currentValue;
        /// <summary>
        /// Derived from the display value by ApplyUndisplayedVcaGrouping, so it can differ from
        /// what the control shows.
        /// </summary>
        protected internal ValueEventArgs CurrentValue
        {
            get
            {
                return this.currentValue;
            }
            private set
            {
                this.currentValue = value;
            }
        }

        /// <summary>
        /// Requires the assigner function to be an AssignerLib.AssignerFunction, because the cast
        /// throws otherwise.
        /// </summary>
        public bool AssignedControlTouched
        {
            get { return ((AssignerLib.AssignerFunction)this.GenericAssignerFunction).Touched; }
        }

        public ValueEventArgs InitValue
        {
            get
            {
                return this.initValue;
            }
        }

        public bool ExcludeFromLinking
        {
            get
            {
                return this.excludeFromLinking;
            }
        }

        private readonly ValueEventArgs  initValue;
        private readonly bool  excludeFromLinking;

        /// <summary>
        /// Reached only through RefreshHardware. ApplyDisplayValue calls it after updating the
        /// display and current values, so implementations read the new values.
        /// </summary>
        protected abstract void UpdateHardware();

        /// <summary>
        /// Not read anywhere in this class, and it can be changed at any time.
        /// </summary>
        private LinkingInhibits  linkingBehaviour = LinkingInhibits.NoInhibits;
        public LinkingInhibits LinkingBehaviour
        {
            get
            {
                return this.linkingBehaviour;
            }
            set
            {
                this.linkingBehaviour = value;
            }
        }

        /// <summary>
        /// All three values start as the same initValue reference, without RestrictValue or
        /// LimitOutputValue being applied. The assigner, storage and grouping stay null until
        /// SetFunctions.
        /// </summary>
        protected GenericFunction( ValueEventArgs initValue, bool excludeFromLinking = false )
        {
            this.excludeFromLinking = excludeFromLinking;
            this.LinkingBehaviour = LinkingInhibits.NoInhibits;

            this.initValue = initValue;
            this.CurrentDisplayValue = initValue;
            this.CurrentValue        = this.CurrentDisplayValue;
            this.CurrentUngroupedValue    = this.CurrentDisplayValue;
        }

        /// <summary>
        /// Calling GenericStats.CollateStats does nothing itself, but the first use of GenericStats
        /// runs its static constructor, which registers the GSstats command.
        /// </summary>
        protected void SetFunctions( GenericAssignerFunction genericAssignerFunction, GenericStorage genericStorage, GenericGrouping genericGrouping )
        {
            this.GenericAssignerFunction = genericAssignerFunction;
            this.GenericStorage          = genericStorage;
            this.GenericGrouping         = genericGrouping;

            GenericStats.CollateStats( this );

            // This must come after the three assignments, so the assigner shows the initial values
            // from the start.
            this.GenericAssignerFunction.Update( this.CurrentDisplayValue, this.CurrentUngroupedValue, CurrentValue );
        }

        /// <summary>
        /// Dispatches on the runtime type of the input. It returns true only when the input was
        /// acted on: an automation mode was entered, a reset was applied, or a user move passed the
        /// lockout.
        /// </summary>
        public bool AssignerInput( ValueEventArgs linkedRawInputVal )
        {
            bool  handled;

            if ( linkedRawInputVal is AutomationReplayValueEventArgs )
            {
                // GetAutomatedEntity gives null when dynamic automation is off or the storage is
                // not snapshot storage, and the request is then reported as unhandled.
                IAutomatedEntity  automatedEntity = this.GetAutomatedEntity();

                if ( automatedEntity != null )
                {
                    automatedEntity.EnterReplay();
                    handled = true;
                }
                else
                {
                    handled = false;
                }
            }
            else if ( linkedRawInputVal is AutomationWriteValueEventArgs )
            {
                IAutomatedEntity  automatedEntity = this.GetAutomatedEntity();

                if ( automatedEntity != null )
                {
                    automatedEntity.EnterWrite();
                    handled = true;
                }
                else
                {
                    handled = false;
                }
            }
            else if ( linkedRawInputVal is ResetValueEventArgs )
            {
                this.ApplyUserReset();
                handled = true;
            }
            else
            {
                ValueEventArgs desiredVal;

                // Get the new value and apply it unless the user is locked out.
                if ( this.DoUserAction( linkedRawInputVal, out desiredVal ) )
                {
                    // Uses the default arguments, so the move is dropped while snapshot storage is
                    // prepared to fire on this thread, and the origin is Unknown.
                    this.SetValue( desiredVal );
                    handled = true;
                }
                else
                {
                    handled = false;
                }
            }

            return handled;
        }

        // Set the value on this function. Any additional functions listed by its GenericGrouping are set first.
        public virtual void SetValue( ValueEventArgs  desiredDisplayVal,
                                      bool  dontIgnoreOnRecallThread = false,
                                      FunctionNewValueOrigin  valueOrigin = FunctionNewValueOrigin.Unknown )
        {
            // Passing dontIgnoreOnRecallThread as true bypasses this check. Each additional
            // function below receives the same flag and origin.
            if ( !dontIgnoreOnRecallThread )
            {
                // If the snapshot storage is preparing to fire on this thread, don't set the value.
                SnapshotStorageGenericStorage  snapshotStorageGenericStorage = this.GenericStorage as SnapshotStorageGenericStorage;
                if ( snapshotStorageGenericStorage?.IsPreparedForFireOnThisThread ?? false )  return;
            }
                
            // Ask the group to list function(s) it wishes to Set before setting this function

            bool  setSelf;
            // The grouping decides the fan-out. The base grouping returns null with setSelf true.
            // LinkToMasterSlaveGenericGrouping returns its master with setSelf false unless
            // suspended, so only the master is set. MasterSetsSlavesMasterSlaveGenericGrouping
            // returns its slaves.
            GenericFunction[] additionalGenericFunctions = this.GenericGrouping.AdditionalFunctionsForSetValue( out setSelf );

            if ( additionalGenericFunctions != null  &&  additionalGenericFunctions.Length != 0 )
            {
                // Each function receives the same desired display value and runs it through its
                // own grouping, before this function is set.
                foreach ( GenericFunction additionalGenericFunction in additionalGenericFunctions )
                {
                    additionalGenericFunction.SetValue( desiredDisplayVal, dontIgnoreOnRecallThread, valueOrigin );
                }
            }

            if ( setSelf )
            {
                // Null means the grouping's lockout rejected the move. The function's values then
                // stay as they were, and only an information trace is written.
                ValueEventArgs  ungroupedValue = this.GenericGrouping.FindUngroupedVal( desiredDisplayVal );

                if ( ungroupedValue != null )
                {
                    this.SetUngroupedValue( ungroupedValue, true, valueOrigin );
                }
                else
                {
                    ((TraceSource)traceSource).TraceEvent( TraceEventType.Information, 0, "{0}: Ignoring move due to lockout", this );
                }
            }
        }


        // Sets the ungrouped value, processes the grouping and optionally stores the value.
        internal void SetUngroupedValue( ValueEventArgs ungroupedValue,  bool storeValue = false, FunctionNewValueOrigin valueOrigin = FunctionNewValueOrigin.Unknown )
        {
            // The grouping receives the restricted value, so the grouped value and the stored
            // value start from the same input.
            this.CurrentUngroupedValue = this.RestrictValue( ungroupedValue );
            this.GenericGrouping.ProcessGrouping( this.CurrentUngroupedValue );

            if ( storeValue )
            {
                this.GenericStorage.StoreEvent( this.CurrentUngroupedValue, valueOrigin );
            }

            // Runs whether or not the value is stored, for example from RefreshOutputs.
            this.NewValueApplied();
        }

        // Sets and stores the ungrouped value without processing the grouping.
        internal void StoreUngroupedValue( ValueEventArgs  ungroupedValue )
        {
            // Unlike in SetValue, this snapshot check cannot be bypassed. No grouping, display,
            // hardware or NewValueApplied step follows, so the outputs keep their old values until
            // refreshed.
            SnapshotStorageGenericStorage  snapshotStorageGenericStorage = this.GenericStorage as SnapshotStorageGenericStorage;
            if ( snapshotStorageGenericStorage?.IsPreparedForFireOnThisThread ?? false )  return;

            this.CurrentUngroupedValue = this.RestrictValue( ungroupedValue );

            this.GenericStorage.StoreEvent( this.CurrentUngroupedValue, FunctionNewValueOrigin.Unknown );
        }

        // Passes the raw input value to the assigner function, which returns the desired value.
        // Returns false if the user is locked out.
        public bool DoUserAction( ValueEventArgs linkedRawInputVal, out ValueEventArgs desiredVal )
        {
            bool  lockout;
            // desiredVal is assigned even when lockout is true. AssignerInput then ignores it and
            // leaves the values unchanged.
            desiredVal = this.GenericAssignerFunction.AssignerAction( this.CurrentDisplayValue, this.CurrentUngroupedValue, linkedRawInputVal, out lockout );

            return !lockout;
        }

        // Applies a new display value, updates the hardware and the assigner function.
        internal virtual void ApplyDisplayValue( ValueEventArgs displayValue )
        {
            // RestrictValue runs before LimitOutputValue, and CurrentValue is derived from the
            // limited result. Both are set before RefreshHardware reads them.
            this.CurrentDisplayValue = this.LimitOutputValue(  this.RestrictValue( displayValue ) );
            this.CurrentValue = this.GenericGrouping.ApplyUndisplayedVcaGrouping( this.CurrentDisplayValue );
            this.RefreshHardware();

            this.GenericAssignerFunction.Update( this.CurrentDisplayValue, this.CurrentUngroupedValue, this.CurrentValue );
        }

        // Swap a GenericGrouping, if the current one allows itself to be replaced.
        public void SwapGenericGrouping( GenericGrouping newGenericGrouping )
        {
            // If the grouping refuses replacement, only an error is traced and the old grouping
            // stays. Building the message requires the assigner to be an
            // AssignerLib.AssignableFunction.
            if( !this.GenericGrouping.CanBeReplaced() )
            {
                traceSource.TraceEvent( TraceEventType.Error, $"{((AssignerLib.AssignableFunction)GenericAssignerFunction).Id} SwapGenericGrouping can't replace previous GenericGrouping." );
            }
            else
            {
                // Runs while the old grouping is still attached, so the new one can see it before
                // the swap. The base ReplacePrevious does nothing.
                newGenericGrouping.ReplacePrevious( this.GenericGrouping );
                this.GenericGrouping = newGenericGrouping;
            }
        }

        public bool UngroupedValueEqualsInitValue()
        {
            // Uses Equals, whereas Reset compares with the != operator.
            return this.CurrentUngroupedValue.Equals( this.initValue );
        }

        // Return this GenericFunction to its initial value.
        public void Reset()
        {
            // If ValueEventArgs has no overloaded != operator, this is a reference comparison. An
            // equal but distinct value is then set and stored again.
            if ( CurrentUngroupedValue != initValue )
            {
                // Storing is on, so the grouping is reprocessed and the storage records the reset
                // with origin Unknown.
                this.SetUngroupedValue( this.initValue, true );
            }
        }

        public void ApplyUserReset()
        {
            // A master resets only those slaves whose AssignableFunction regularity counts as
            // slave regularity. Other slaves keep their values.
            MasterSlaveGenericGrouping  masterSlaveGenericGrouping = this.GenericGrouping as MasterSlaveGenericGrouping;
            if ( masterSlaveGenericGrouping != null )
            {
                foreach ( GenericFunction  slaveFunction in masterSlaveGenericGrouping.GetSlaveFunctions() )
                {
                    if ( AssignerRegularityHelper.IsSlaveRegularity( ((AssignerLib.AssignableFunction)slaveFunction.GenericAssignerFunction).Regularity ) )
                    {
                        slaveFunction.Reset();
                    }
                }
            }

            LinkToMasterSlaveGenericGrouping  linkToMasterSlaveGenericGrouping = this.GenericGrouping as LinkToMasterSlaveGenericGrouping;
            // The function resets itself unless it is a link-to slave with at least one master.
            // Such a slave displays its master's value unless suspended.
            if ( linkToMasterSlaveGenericGrouping == null  ||  linkToMasterSlaveGenericGrouping.GetMasterFunctions().Count <= 0 )
            {
                this.Reset();
            }
        }

        // Refreshes the hardware outputs without changing the function's values.
        public void RefreshHardware()
        {
            this.UpdateHardware();
        }

        // Reapplies the current ungrouped value through the grouping without storing it.
        public void RefreshOutputs()
        {
            // Runs the current ungrouped value through RestrictValue and the grouping again
            // without storing it, so a changed restriction or grouping takes effect.
            this.SetUngroupedValue( this.CurrentUngroupedValue );
        }

        public void RefreshAssignerFunction()
        {
            this.GenericAssignerFunction.Update( this.CurrentDisplayValue, this.CurrentUngroupedValue, this.CurrentValue );
        }

        public void CopyUngroupedValueFromFunction( GenericFunction  sourceGenericFunction )
        {
            // The copy is stored and passes through this function's RestrictValue, so the result
            // can differ from the source's value.
            this.SetUngroupedValue( sourceGenericFunction.CurrentUngroupedValue, true );
        }

        // Override to control output settings according to functionality
        protected virtual ValueEventArgs RestrictValue( ValueEventArgs requestedVal )
        {
            // Applied to every ungrouped value that is set or stored and to every display value.
            // The base returns the value as it is.
            return requestedVal;
        }

        // Override to control output settings according to functionality
        public virtual ValueEventArgs LimitOutputValue( ValueEventArgs requestedVal )
        {
            // Applied only to display values in ApplyDisplayValue, after RestrictValue, so it can
            // limit what the outputs show without changing the ungrouped value.
            return requestedVal;
        }

        /// <summary>
        /// Called at the end of each SetUngroupedValue, but not by StoreUngroupedValue.
        /// </summary>
        protected virtual void NewValueApplied()
        {
        }

        /// <summary>
        /// Returns null unless the global option enables dynamic automation and the storage is
        /// snapshot storage. The snapshot storage may itself return null.
        /// </summary>
        internal IAutomatedEntity GetAutomatedEntity()
        {
            IAutomatedEntity  automatedEntity = null;

            if ( Options.Options.SupportsDynamicAutomation )
            {
                SnapshotStorageGenericStorage  snapshotStorageGenericStorage = this.GenericStorage as SnapshotStorageGenericStorage;
                if ( snapshotStorageGenericStorage != null )
                {
                    automatedEntity = snapshotStorageGenericStorage.GetAutomatedEntity();
                }
            }

            return automatedEntity;
        }

        public override string ToString()
        {
            // Starts from object.ToString, which gives the type name. The null check lets this be
            // used before SetFunctions runs.
            StringBuilder  description = new StringBuilder( base.ToString(), 128 );
            if( this.GenericAssignerFunction != null )
            {
                description.Append( " ID: " ).Append( ((AssignerLib.AssignableFunction)this.GenericAssignerFunction).Id );
            }
            else
            {
                description.Append( " GenericAssignerFunction not yet set" );
            }
            return description.ToString();
        }

        /// <summary>
        /// CollateStats does nothing and ShowStats prints a fixed message. The static constructor
        /// registers GSstats with the interpreter singleton on the class's first use.
        /// </summary>
        public static class GenericStats
        {
            static GenericStats()
            {
                Singleton<Interp>.Instance.AddCmd( new Cmd( "GSstats", "Generic storage stats [show just knobs t/f]", ShowStats ) );
            }

            public static void CollateStats( GenericFunction genericFunction )
            {
            }

            public static void ShowStats()
            {
                Console.WriteLine( "Generic function stats are only available in debug builds." );
            }
        }
    }
}
