namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Which internal screens a KVM routing leaves on the console's own picture; the application
    /// view controller (003) hides the applications of a screen the KVM has taken.
    /// </summary>
    public static class KvmFunctionsExtensions
    {
        /// <summary>Whether the left screen (Internal1) shows the console's internal input 1.</summary>
        public static bool LeftScreenIsInternal1(this KvmFunctions function)
        {
            switch (function)
            {
                case KvmFunctions.TwoInternalInputs1AtLeft2AtRight:
                case KvmFunctions.InternalInputToOneAndExtInputToTwo:
                case KvmFunctions.InternalToLeftAndExt1ToRight:
                case KvmFunctions.InternalToLeftAndUser1ToRight:
                case KvmFunctions.InternalToLeftAndUser2ToRight:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Whether the right screen (Internal3) shows the console's internal input 2.</summary>
        public static bool RightScreenIsInteral2(this KvmFunctions function)
        {
            switch (function)
            {
                case KvmFunctions.TwoInternalInputs1AtLeft2AtRight:
                case KvmFunctions.Ext1ToLeftAndInternalToRight:
                case KvmFunctions.User1ToLeftAndInternalToRight:
                case KvmFunctions.User2ToLeftAndInternalToRight:
                    return true;
                default:
                    return false;
            }
        }
    }
}
