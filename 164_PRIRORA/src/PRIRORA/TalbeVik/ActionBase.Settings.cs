namespace PRIRORA.TalbeVik
{
    /// <summary>
    /// Used to track an action upon a given Configuration entity based on some condition armed
    /// </summary>
    /// <typeparam name="TSettings"></typeparam>
    public abstract class ActionBase<TSettings> : ActionBase
    {
        #region Constructors

        /// <summary>
        /// Create a new object
        /// </summary>
        /// <param name="uid">unique identifier</param>
        /// <param name="armed">armed: waiting to act?</param>
        /// <param name="oneShot">should we go back to unarmed after acting for the first time.</param>
        protected ActionBase(int uid, bool armed, bool oneShot)
            : base(uid, armed, oneShot)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get Setting based on uid
        /// </summary>
        public abstract TSettings Settings { get; }

        #endregion
    }
}
