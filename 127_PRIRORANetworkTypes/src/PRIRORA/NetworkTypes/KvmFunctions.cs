namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The KVM card's display/keyboard routing function (0-15, the four KVM address bits), carried
    /// in the messages between processes; declared here because part 109 (KvmCard) names it.
    /// </summary>
    public enum KvmFunctions
    {
        // Members are added by the parts that name them.
        // The sixteen routings of the two internal screens (left and right) between the console's
        // own pictures ("internal" inputs 1 and 2) and the external sources; KvmFunctionsExtensions
        // (003) reads from the names which screens still show the console's own picture.
        TwoInternalInputs1AtLeft2AtRight,
        InternalInputToOneAndExtInputToTwo,
        InternalToLeftAndExt1ToRight,
        InternalToLeftAndUser1ToRight,
        InternalToLeftAndUser2ToRight,
        InternalInputToTwoAndExtInputToOne,
        TwoInternalInputs1AtRight2AtLeft,
        Ext1InputToOneAndOtherInternalToTwo,
        User1ToLeftAndOtherInternalToRight,
        User2ToLeftAndOtherInternalToRight,
        Ext1ToLeftAndOtherInternalToRight,
        User1ToLeftAndInternalToRight,
        User2ToLeftAndInternalToRight,
        Ext1ToLeftAndInternalToRight,
        User1ToLeftAndOtherExtToRight,
        User2ToLeftAndOtherExtToRight,
    }
}
