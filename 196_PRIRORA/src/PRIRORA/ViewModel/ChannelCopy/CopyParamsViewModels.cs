using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.ChannelCopy
{
    /// <summary>
    /// The "PathLink.ChannelCopy" control: sends the sections to copy from the source path to the
    /// collected paths. A request is dropped while no control is built.
    /// </summary>
    public class ChannelCopyParamsViewModel : AssignerControlViewModel
    {
        public void RequestCopy(IEnumerable<AutoSection> autoSections)
        {
            if (EventAssignerControl == null) return;

            EventAssignerControl.Send(new ChannelCopyParamsValueEventArgs(autoSections.ToList()));
        }
    }

    /// <summary>
    /// The "PathLink.BusFeedCopy" control: sends the bus regularities whose feeds are copied from
    /// the source path. A request is dropped while no control is built.
    /// </summary>
    public class BusFeedCopyBatchParamsViewModel : AssignerControlViewModel
    {
        public void RequestCopy(IEnumerable<AssignerRegularity> assignerRegularities)
        {
            if (EventAssignerControl == null) return;

            EventAssignerControl.Send(new BusFeedCopyBatchParamsValueEventArgs(assignerRegularities.ToList()));
        }
    }
}
