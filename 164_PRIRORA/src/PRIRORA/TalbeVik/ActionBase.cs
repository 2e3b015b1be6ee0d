namespace PRIRORA.TalbeVik
{
    using PRIRORA.TalbeVik;

    /// <summary>
    /// Used to track whether we have acted based on some condition armed
    /// </summary>
    public abstract class ActionBase
    {
        #region Constructors

        /// <summary>
        /// The flags are stored as given, so an object built armed starts with HasFired false and
        /// nothing is reset here.
        /// </summary>
        internal ActionBase(int uid, bool armed, bool oneShot)
        {
            this.uid = uid;
            this.armed = armed;
            this.oneShot = oneShot;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get sort key based on contained object
        /// </summary>
        public abstract System.IComparable SortOn { get; }

        /// <summary>
        /// Get unique identifier
        /// </summary>
        public int Uid => uid;

        /// <summary>
        /// Get/set armed state.
        /// If OneShot is true then changing armed to true resets HasFired to false.
        /// </summary>
        public bool Armed
        {
            get => armed;
            set
            {
                // Setting Armed to its current value does nothing, so re-arming an already armed
                // object keeps HasFired as it is.
                if (armed != value)
                {
                    armed = value;
                    // Only the false-to-true edge clears HasFired; disarming leaves it so callers
                    // can still see that it fired.
                    if (armed)
                    {
                        hasFired = false;
                    }
                }
            }
        }

        /// <summary>
        /// Get/set OneShot state.
        /// Changing OneShot to false resets HasFired to false.
        /// </summary>
        public bool OneShot
        {
            get => oneShot;
            set
            {
                // Any real change of OneShot clears HasFired, in both directions, not just when
                // turning it off.
                if (oneShot != value)
                {
                    oneShot = value;
                    hasFired = false;
                }
            }
        }

        /// <summary>
        /// Has been fired?
        /// </summary>
        public bool HasFired
        {
            get => hasFired;
            protected set => hasFired = value;
        }

        #endregion

        #region Private Data Members

        /// <summary>
        /// Our UID
        /// </summary>
        private readonly int uid;

        /// <summary>
        /// Are we waiting to act?
        /// </summary>
        private bool armed;

        /// <summary>
        /// Should we go back to unarmed after acting for the first time?
        /// </summary>
        private bool oneShot;

        /// <summary>
        /// Have we acted?
        /// </summary>
        private bool hasFired;

        #endregion
    }
}
