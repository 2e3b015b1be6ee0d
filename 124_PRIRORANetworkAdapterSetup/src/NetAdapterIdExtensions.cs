using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.NetworkAdapterSetup
{
    public static class NetAdapterIdExtensions
    {
        /// <summary>
        /// Where the adapter's "&lt;id&gt; AdapterSelection" function is looked up: nothing in the tree says it lives
        /// elsewhere for any adapter, so the assigner's default lookup.
        /// </summary>
        public static AssignerFunctionLocation GetAssignerFunctionLocation(this NetAdapterId id)
        {
            return AssignerFunctionLocation.Default;
        }
    }
}
