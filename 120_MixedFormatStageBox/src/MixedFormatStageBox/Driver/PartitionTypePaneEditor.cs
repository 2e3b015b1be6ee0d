/*
 * Builds the GPIO channel objects for an IO family profile, choosing their type by the profile's
 * IoStyle. Inputs become InputCount OptionsQueuePaneEditor instances. Outputs become OutputCount
 * BuilderEventArgsPaneEditor instances, which carry ownership; when OutputsHaveOwnership is false,
 * ConditionStackPaneEditor instances without ownership are made instead.
 */
using System;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;

namespace MixedFormatStageBox.Driver
{
    internal sealed class PartitionTypePaneEditor : DeviceIOBuilder
    {
        public PartitionTypePaneEditor()
        {
            // Outputs are built with ownership unless a caller clears this flag.
            this.OutputsHaveOwnership = true;
        }

        #region Properties

        public ushort InputCount { get; set; }

        public ushort OutputCount { get; set; }

        	public bool OutputsHaveOwnership { get; set; }

        #endregion

        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            XmlFileTablePaneEditor e = new XmlFileTablePaneEditor();
            e.valuesDisposed = ioFamilyProfile;
            // Channel numbers start at 1, and a count of 0 yields an empty array. For example, an
            // Output profile with OutputCount 3 and the default flag gives owned channels 1, 2 and
            // 3, all on the profile's slot.
            switch (e.valuesDisposed.IoStyle)
            {
                // Unspecified is rejected with ArgumentException; any value outside the listed
                // cases gets ArgumentOutOfRangeException.
                case RoutingAssignerArgs.IoStyle.Unspecified:
                    throw new ArgumentException();
                case RoutingAssignerArgs.IoStyle.Input:
                    return Enumerable.Range(1, this.InputCount).Select(e.SplitFunction)
                                     .ToArray<DeviceIO>();
                case RoutingAssignerArgs.IoStyle.Output:
                	              if(!this.OutputsHaveOwnership)
		              {
		                return Enumerable.Range(1, this.OutputCount).Select(e.ConnectDevice)
		                                 .ToArray<DeviceIO>();
		              }
		              return Enumerable.Range(1, this.OutputCount).Select(e.ExtractDrive)
		                               .ToArray<DeviceIO>();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private sealed class XmlFileTablePaneEditor
        {
            #region Public Methods

            public IoFamilyProfile valuesDisposed;
            internal OptionsQueuePaneEditor SplitFunction(int valuesDisposed)
            {
                return new OptionsQueuePaneEditor(this.valuesDisposed.Slot, valuesDisposed);
            }

            #endregion

            #region Public Methods

            internal ConditionStackPaneEditor ConnectDevice(int valuesDisposed)
            {
           		return new ConditionStackPaneEditor(this.valuesDisposed.Slot, valuesDisposed);
            }

            #endregion

            #region Public Methods

            internal BuilderEventArgsPaneEditor ExtractDrive(int valuesDisposed)
            {
                    return new BuilderEventArgsPaneEditor(this.valuesDisposed.Slot, valuesDisposed);
            }

            #endregion
        }
    }
}
