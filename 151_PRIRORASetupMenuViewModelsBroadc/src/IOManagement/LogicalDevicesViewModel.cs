/*
 * Groups the view models for managing logical devices: a tagging context, a builder, a deleter,
 * and two queries, one filtered to input style and one to output style. Both queries share the
 * same tagging context. When the builder reports a newly created device, each query whose I/O
 * style appears in the device's address sets has its tag filter set to untagged and reapplied.
 */
using System.Linq;
using PRIRORA.IONet.Logicals;
using PRIRORA.IONet.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.IONet.ViewModels.Logicals;
using PRIRORA.IONet.ViewModels.Tagging;
using PRIRORA.ViewModel.SystemCapabilities;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.IOManagement
{
    public class LogicalDevicesViewModel : PRIRORA.UIFramework.ViewModel
    {
        private readonly LogicalDevicesQueryViewModel inputsQuery;

        private readonly LogicalDevicesQueryViewModel outputsQuery;

        private readonly LogicalDevicesBuilderViewModel builder;

        private readonly LogicalDevicesDeleterViewModel deleter;

        private readonly TaggingContextViewModel taggingContext;

        /// <summary>
        /// Returns the shared static instance, not a child created by this view model.
        /// </summary>
        public IsDanteEnabledViewModel IsDanteEnabled => IsDanteEnabledViewModel.Instance;

        public LogicalDevicesViewModel()
        {
            taggingContext = new TaggingContextViewModel();
            builder = new LogicalDevicesBuilderViewModel();
            deleter = new LogicalDevicesDeleterViewModel();

            AddChildren
            (
                taggingContext,
                builder,
                deleter,
                inputsQuery = new LogicalDevicesQueryViewModel(TaggingContext) { IoStyleFilter = IoStyle.Input },
                outputsQuery = new LogicalDevicesQueryViewModel(TaggingContext) { IoStyleFilter = IoStyle.Output }
            );

            Builder.CreatedLogicalDevice += OnCreatedLogicalDevice;
        }

        private static void ShowUntaggedIfDeviceHasStyle
        (
            CreatedLogicalDeviceEventArgs args,
            IoStyle ioStyle,
            LogicalDevicesQueryViewModel query
        )
        {
            // One address set with the requested style is enough. A device with only Input sets
            // updates the inputs query alone, while one with both styles updates both queries.
            if (args != null && args.Device.OrderedAddressSets.Any(set => set.IoStyle == ioStyle))
            {
                query.TagsFilter.Untagged = true;
                query.TagsFilter.Apply();
            }
        }

        private void OnCreatedLogicalDevice(object sender, CreatedLogicalDeviceEventArgs args)
        {
            if (args != null)
            {
                ShowUntaggedIfDeviceHasStyle(args, IoStyle.Input, InputsQuery);
                ShowUntaggedIfDeviceHasStyle(args, IoStyle.Output, OutputsQuery);
            }
        }

        public LogicalDevicesQueryViewModel InputsQuery => inputsQuery;

        public LogicalDevicesQueryViewModel OutputsQuery => outputsQuery;

        public LogicalDevicesBuilderViewModel Builder => builder;

        public LogicalDevicesDeleterViewModel Deleter => deleter;

        public TaggingContextViewModel TaggingContext => taggingContext;
    }
}
