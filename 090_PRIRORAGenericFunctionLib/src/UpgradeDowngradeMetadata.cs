#define TRACE

using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Upgrade downgrade metadata that is used to enable upgrade downgrade memento serialization.
    /// </summary>
    public abstract class UpgradeDowngradeMetadata
    {
        /// <summary>
        /// Protected so that only derived metadata types can be created.
        /// </summary>
        protected UpgradeDowngradeMetadata()
        {
        }
    }
}
