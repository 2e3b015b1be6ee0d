/*
 * Defines a set of byte attribute id constants and the assigner function that publishes a KVM
 * screen position as a two-integer list. The manager creates two instances of the function, one
 * for each regular, and sends positions through SendScreenPosition. DisableStateChangeOutput
 * switches whether output follows state changes or waits for a request.
 */
using PRIRORA.AssignerLib;
using PRIRORA.KvmCard;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;

namespace KvmCard
{
    /// <summary>
    /// Holds only byte constants; each constant's value equals the number in its name, and the ids
    /// are not contiguous.
    /// </summary>
    class KvmCardAttributeIds
    {
        public const byte Attribute1 = 1;
        public const byte Attribute2 = 2;
        public const byte Attribute3 = 3;
        public const byte Attribute4 = 4;
        public const byte Attribute5 = 5;
        public const byte Attribute6 = 6;
        public const byte Attribute10 = 10;
        public const byte Attribute11 = 11;
        public const byte Attribute12 = 12;
        public const byte Attribute13 = 13;
        public const byte Attribute14 = 14;
        public const byte Attribute15 = 15;
        public const byte Attribute16 = 16;
        public const byte Attribute17 = 17;
        public const byte Attribute18 = 18;
        public const byte Attribute19 = 19;
        public const byte Attribute20 = 20;
        public const byte Attribute27 = 27;
        public const byte Attribute28 = 28;
        public const byte Attribute29 = 29;
        public const byte Attribute30 = 30;
        public const byte Attribute31 = 31;
        public const byte Attribute69 = 69;
        public const byte Attribute70 = 70;
        public KvmCardAttributeIds() { }
    }

    /// <summary>
    /// Assigner function that publishes a KVM screen position.
    /// </summary>
    internal class KvmScreenPositionAssignerFunction : AssignerFunction
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public KvmScreenPositionAssignerFunction(int dtyAdd)
            : base("KVM Screen Position", AssignerRegularity.KVM_Screen_Position, dtyAdd, 0, DisplayAs.Ignored, null,
            InputValidity.NotRequired,
            OutputValidity.OnRequest)
        {
        }

        /// <summary>
        /// Here to satisfy the base, but we don't expect to receive a message
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
        }

        /// <summary>
        /// The pair is sent in the order given, so (3, 7) goes out through SendToDisplays as the
        /// list [3, 7].
        /// </summary>
        internal void SendScreenPosition(int first, int second)
        {
            SendToDisplays(new IntListValueEventArgs(new List<int> { first, second }));
        }

        internal void DisableStateChangeOutput(bool disable)
        {
            // Passing true restores the constructor's OnRequest setting; passing false makes
            // output follow state changes instead.
            OutputValidity validity = disable
                                          ? OutputValidity.OnRequest
                                          : OutputValidity.OnStateChange;

            SetOutputValidity(validity, true);
        }
    }
}
