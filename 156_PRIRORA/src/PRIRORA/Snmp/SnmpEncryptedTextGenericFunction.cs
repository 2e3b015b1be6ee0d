using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Cryptography;


namespace PRIRORA.Snmp
{
    /// <summary>
    /// Provides the implementation of a <see cref="EncryptedTextGenericFunction"/> used for community strings.
    /// </summary>
    public class SnmpEncryptedTextGenericFunction : EncryptedTextGenericFunction
    {
        /// <summary>
        /// Holds the last value seen so that OnUpdated fires only on an actual change.
        /// </summary>
        private string lastValue = string.Empty;

        /// <summary>
        /// Invoked after a new CommunityString value has been successfully updated.
        /// </summary>
        public Action OnUpdated;

        /// <summary>
        /// Implements a new <see cref="SnmpEncryptedTextGenericFunction"/>.
        /// </summary>
        /// <param name="name">The short name used for this generic assigner function.</param>
        /// <param name="regularity">The regularity of this generic assigner function.</param>
        /// <param name="regular">The count that goes with the regularity.</param>
        /// <param name="index">The index of this group assigner (if applicable).</param>
        /// <param name="initialValue">The default value.</param>
        /// <param name="legends">The short and long name used for this function.</param>
        public SnmpEncryptedTextGenericFunction(string name, AssignerRegularity regularity, int regular, int index, string initialValue, string[] legends)
            : base(new TextValueEventArgs(initialValue), null, ProtectionScope.LocalMachine)
        {
            // Seeding with the initial value keeps the first UpdateHardware from raising OnUpdated
            // when nothing has changed.
            this.lastValue = initialValue;
            this.SetFunctions(new EncryptedTextGenericAssignerFunction(name, regularity, regular, index, legends, this), new ConsoleStorageGenericStorage(this), new NoGenericGrouping(this));
        }

        /// <summary>
        /// Calls ForceLoad on the storage, to be called after all settings loaded so that the values persist.
        /// </summary>
        /// <remarks>This is a little hacky as we expose the storage with cast - only generating functions should ever) use it with this pattern.</remarks>
        public void ForceLoad()
        {
            (this.GenericStorage as ConsoleStorageGenericStorage)?.ForceLoad();
        }

        /// <remarks>Raises <see cref="OnUpdated"/> when the text value has changed.</remarks>
        protected override void UpdateHardware()
        {
            string currentValue = base.CurrentTextValue.TxtValue;
            // Ordinal comparison; writing the same text again raises no event.
            if (currentValue != this.lastValue)
            {
                // Updated before invoking, so a handler that triggers another update does not
                // raise the event twice.
                this.lastValue = currentValue;
                // Delegates are a public field, so any code may replace or clear the handler; null
                // means nobody is notified.
                this.OnUpdated?.Invoke();
            }
        }
    }
}
