using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using static PRIRORA.AssignerLib.Assigner;


namespace Assigner
{
    internal class StoreCollection : AssignerFunction
    {
        #region Constructors
        /// <summary>
        /// Has no identifier of its own, using the shared no-function ID and displaying as stream
        /// text.
        /// </summary>
        internal StoreCollection()
            : base(CommonFunctionIds.NoFunctionId,
                PRIRORA.NetworkTypes.DisplayAs.StreamText,
                null,
                InputValidity.ReadOnly)
        { }
        #endregion

        #region Main Virtual functions
        /// <summary>
        /// Intentionally empty; the function is read-only and its data is produced during collation
        /// instead.
        /// </summary>
        protected internal override void Input(PRIRORA.NetworkTypes.ValueEventArgs e)
        {
            /* Do nothing - dealt with by PrepareData */
        }
        #endregion

        #region Protected Overrides
        /// <summary>
        /// Order matters: the base call fills the categories first, and the reset must follow so
        /// the dumped contents are not lost before collation.
        /// </summary>
        protected override void CollatePrepareData()
        {
            base.CollatePrepareData();          // OK, set all the function categories

            ResetTouch(PrepareData);            // Now reset after we've dumped the contents
        }
        #endregion
    }
}
