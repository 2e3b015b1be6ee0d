/*
 * Supplies a text display component that shows the device's model name, beginning with empty text.
 * A nested builder creates one component per regularity and index under the function id
 * DeviceModel.
 */
using JetBrains.Annotations;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.IODevice;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
    internal sealed class SelectionSetPaneEditor : DatabaseEditorPaneEditor
    {
        [NotNull] private static readonly TextValueEventArgs EmptyText = new TextValueEventArgs(string.Empty);

        public SelectionSetPaneEditor([NotNull] FunctionId valuesDisposed) : base(valuesDisposed, DisplayAs.ShortMultiLineOneLettering, EmptyText) { }

        protected override void RefreshDisplays()
        {
            string modelName = GetModelName();
            // When there is no model name, this refresh sends nothing.
            if (modelName != null)
            {
                SendToDisplays(new TextValueEventArgs(modelName));
            }
        }

        [CanBeNull]
        private string GetModelName()
        {
            // The selector picks ModelName, and the base helper's result may be null.
            return SaveDialogAndSplitFunction(x => x.ModelName);
        }

        public class ViewPaneEditor : IBuildsDeviceControlComponent
        {
            IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity regularity, int index)
            {
                return new SelectionSetPaneEditor(new FunctionId(@"DeviceModel", regularity, index));
            }
        }
    }
}
