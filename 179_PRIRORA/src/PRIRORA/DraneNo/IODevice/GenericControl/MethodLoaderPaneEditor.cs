/*
 * Supplies a text display component that shows the device's manufacturer name, starting from empty
 * text. A nested builder creates one component per regularity and index under the function id
 * DeviceManufacturer.
 */
using JetBrains.Annotations;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.IODevice;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
    internal sealed class MethodLoaderPaneEditor : DatabaseEditorPaneEditor
    {
        [NotNull] private static readonly TextValueEventArgs EmptyText = new TextValueEventArgs(string.Empty);

        public MethodLoaderPaneEditor([NotNull] FunctionId valuesDisposed) : base(valuesDisposed, DisplayAs.ShortMultiLineOneLettering, EmptyText) { }

        protected override void RefreshDisplays()
        {
            string manufacturerName = GetManufacturerName();
            // When the name is null, this refresh sends nothing to the displays.
            if (manufacturerName != null)
            {
                SendToDisplays(new TextValueEventArgs(manufacturerName));
            }
        }

        [CanBeNull]
        private string GetManufacturerName()
        {
            // Passes the manufacturer-name selector to the base helper and returns its result,
            // which may be null.
            return SaveDialogAndSplitFunction(x => x.ManufacturerName);
        }

        public class BitmapTokenPaneEditor : IBuildsDeviceControlComponent
        {
            IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity regularity, int index)
            {
                return new MethodLoaderPaneEditor(new FunctionId(@"DeviceManufacturer", regularity, index));
            }
        }
    }
}
