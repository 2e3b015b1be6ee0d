/*
 * On/off function that starts false and is offered as a switch under the defaultFolderTree
 * folders. It is stored as a global show-file setting and is not grouped. On each hardware update
 * it passes the current bool to the controller's ApplySrcInStateToHardware.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BulkIO.GenericControl.Functions
{
    public sealed class SrcInFunction : BoolGenericFunction
    {
        private static readonly string[] defaultFolderTree = { "SRC ", "SRC In" };
        private readonly IControlsSrc srcController;

        public SrcInFunction(FunctionId functionId, IControlsSrc srcController)
            : base(BoolValueEventArgs.False, false)
        {
            this.srcController = srcController;

            SetFunctions(
                new SwitchGenericAssignerFunction(functionId, defaultFolderTree, this),
                new ShowfileStorageGenericStorage(this, GenericStorageProjectItemType.GlobalSetting),
                new NoGenericGrouping(this));
        }

        /// <summary>
        /// Only the bool is passed on; the controller decides what the hardware does with it.
        /// </summary>
        protected override void UpdateHardware()
        {
            srcController.ApplySrcInStateToHardware(CurrentBoolValue.BoolValue);
        }
    }
}
