/*
 * Hands out integer UIDs and keeps the last one as its nullable int value in console storage. With
 * no stored value the first UID is random and unused; afterwards each call counts up from the last
 * UID, skipping used ones, and stores the result.
 */
namespace PRIRORA.ConsoleIO
{
    using System.Collections.Generic;

    using PRIRORA.GenericFunctionLib;
    using PRIRORA.IONet;
    using PRIRORA.IONet.GenericControl;
    using PRIRORA.IONet.Tagging;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;

    public sealed class GlobalTagUidFactoryGenericFunction : GenericFunction, IGeneratesGlobalTagUids, IGeneratesIntUids
    {
        #region Axiomatic

        /// <summary>
        /// ForceLoad restores the last stored UID right after storage is set up, so GenerateNext
        /// continues from it instead of starting random.
        /// </summary>
        public GlobalTagUidFactoryGenericFunction()
            : base(new NullableIntValueEventArgs(null), true)
        {
            SetFunctions(
                new NoGenericAssignerFunction(
                    new FunctionId("GlobalTagUidFactory", AssignerRegularity.Hardware),
                    this),
                new ConsoleStorageGenericStorage(this),
                new NoGenericGrouping(this));

            ((ConsoleStorageGenericStorage)this.GenericStorage).ForceLoad();
        }

        #endregion // Axiomatic

        #region GenericFunction

        protected override void UpdateHardware()
        {
            // No hardware is involved.
        }

        #endregion // GenericFunction

        #region Utilities

        private void StoreLastUid(int uid)
        {
            this.SetValue(new NullableIntValueEventArgs(uid), false);
        }

        #endregion Utilities

        #region IGeneratesIntUids

        int IGeneratesIntUids.GenerateNext(HashSet<int> usedUids)
        {
            int uid;
            var current = this.CurrentValue as NullableIntValueEventArgs;
            if (current == null || !current.NullableIntValue.HasValue)
            {
                uid = new RandomIntUidGenerator().GenerateNext(usedUids);
            }
            else
            {
                uid = current.NullableIntValue.Value;
                // Example: last stored 41 with usedUids {42, 43} tries 42 and 43, then returns 44;
                // the loop increments at least once, so the stored UID is not handed out again.
                do
                {
                    uid++;
                }
                while (usedUids.Contains(uid));
            }

            StoreLastUid(uid);
            return uid;
        }

        #endregion // IGeneratesIntUids
    }
}
