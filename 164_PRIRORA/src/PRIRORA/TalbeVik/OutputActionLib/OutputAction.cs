namespace PRIRORA.TalbeVik.OutputActionLib
{
    using System;
    using NetworkTypes.OutputActionLib;

    // ActionBase for a NetworkTypes Output Action

    public abstract class OutputAction : ActionBase<OutputActionEventArgs>
    {
        public delegate void DoFireFn( int uid );

        readonly IOutputActionData _data;
        /// <summary>
        /// Optional; when unset, Fire still updates the armed and fired state without doing
        /// anything.
        /// </summary>
        DoFireFn _doFire;

        protected OutputAction( int uid, IOutputActionData data, bool armed, bool oneShot )
            : base( uid, armed, oneShot )
        {
            _data = data ?? throw new ArgumentNullException( "data" );
        }

        #region methods accessible via interfaces

        // Returns network send-able data, typically identifying whether the action can be set up (enabled set false)
        // or not (enabled set true) and what should happen when it is triggered (in _data).

        public IOutputActionData Data
        {
            get
            {
                return _data;
            }
        }

        // DoFire function object for triggering the action.

        public DoFireFn DoFire
        {
            get
            {
                return _doFire;
            }
            set
            {
                _doFire = value;
            }
        }

        // Fire the Output Action, but only  if it is Armed

        public void Fire()
        {
            // A disarmed action neither runs nor marks itself fired.
            if ( !Armed )
            {
                return;
            }

            // Copied to a local so a concurrent set to null cannot fail between the check and the
            // call.
            var dotFire = DoFire;

            if ( dotFire != null )
            {
                dotFire( Uid );
            }

            // One-shot actions disarm after the first fire and need rearming to fire again.
            if ( OneShot )
            {
                Armed = false;
            }

            HasFired = true;
        }

        public override string ToString()
        {
            return base.ToString()
                   + " Armed:" + Armed
                   + " OneShot:" + OneShot
                   + " Fired:" + HasFired
                   + " Data:" + _data;
        }

        // Then rest is in the ActionBase base class

        #endregion

        #region IComparable

        public sealed override IComparable SortOn
        {
            // Sorting compares by data, so the data type must implement IComparable for ordering
            // to work.
            get
            {
                return _data;
            }
        }

        #endregion
    }

    // End of file
}
