/*
 * Acts as a write-only, real-valued assigner function that passes each incoming generic value to
 * its sessionID subscribers as a T.
 */
using System;

using PRIRORA.AssignerLib;

namespace Assigner
{
    internal class ResourceService<T> : AssignerFunction
    {
        #region Constructors
        /// <summary>
        /// The constructor takes index before regularity, but the base constructor expects
        /// regularity before index, so the two are swapped here.
        /// </summary>
        public ResourceService(string name, int index, PRIRORA.NetworkTypes.AssignerRegularity regularity, int regular)
            : base(name, regularity, index, regular, PRIRORA.NetworkTypes.DisplayAs.Real, null, 
                    PRIRORA.NetworkTypes.InputValidity.WriteOnly, PRIRORA.NetworkTypes.OutputValidity.VariableNeedsUpdating) 
        { }
        #endregion

        #region Events
        public event Action<T> sessionID;
        #endregion

        #region Main Virtual functions
        protected internal override void Input(PRIRORA.NetworkTypes.ValueEventArgs e)
        {
            // Pass the received value on to any listeners
            if (e is PRIRORA.NetworkTypes.GenericValueEventArgs args)
            {
                // Values that are not GenericValueEventArgs are dropped, and the ?. call does
                // nothing when no handler is attached.
                sessionID?.Invoke((T)args.Value);
            }
        }
        #endregion
    }
}
