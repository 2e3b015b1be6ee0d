using System;
using System.Linq;
using System.Text;
using PRIRORA.Madi;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel;
using PRIRORA.ViewModel.SystemCapabilities;

namespace PRIRORA.ViewModel.IO
{
    /// <summary>
    /// Represents a physical MADI port.
    /// </summary>
    public sealed class MadiBufferCardViewModel : MadiPortRangeViewModel
    {
        #region Public fields.

        /// <summary>
        /// Instance of <see cref="All"/>.
        /// </summary>
        private static readonly MadiBufferCardViewModel[] all;

        /// <summary>
        /// Gets all instances of this type.
        /// </summary>
        /// <remarks>
        /// An instance per content slot.
        /// </remarks>
        public static MadiBufferCardViewModel[] All
        {
            get { return all; }
        }

        /// <summary>
        /// Instance of <see cref="AllGrouped"/>
        /// </summary>
        private static readonly GroupedMadiBufferCardViewModel[] allGrouped;

        /// <summary>
        /// Gets all views of this type grouped by which group they are a legacy member.
        /// </summary>
        public static GroupedMadiBufferCardViewModel[] AllGrouped
        {
            get { return allGrouped; }
        }
        #endregion // Public fields.
        
        #region Public overrides.

        /// <summary>
        /// Classification string for this type of MADI port.
        /// </summary>
        private const string classification = "MADI";
        /// <summary>
        /// Scale for the width of the MADI buffer model.
        /// </summary>
        private const int widthScale = 2;

        /// <summary>
        /// Gets the classification string for this type of MADI port.
        /// </summary>
        /// <remarks>
        /// Derived types should override this to provide a specific classification.
        /// </remarks>
        public override string Classification
        {
            get { return classification; }
        }        
        /// <summary>
        /// Creates the display name of this instance according to the specified label.
        /// </summary>
        /// <param name="label">
        /// The constructed name for this instance.
        /// </param>
        /// <returns>
        /// The display name for this instance.
        /// </returns>
        protected override string BuildDisplayName(string label)
        {
            switch (ModelViewModel.Instance.Current)
            {
                case Model.Quasar:
                case Model.MADI:
                case Model.c12:
                case Model.c12HD:
                case Model.K:
                case Model.KSolo:
                case Model.vc12:
                case Model.vXProducer:
                    return this.Classification;
                default:
                    return base.BuildDisplayName(label);
            }
        }
        #endregion // Public overrides.

        #region ViewModel class.

        /// <summary>
        /// Initialises a new instance of the <see cref="MadiBufferCardViewModel"/> type for the specified index.
        /// </summary>
        /// <param name="index">
        /// The index of this instance.
        /// </param>
        /// <param name="createName">
        /// Delegate which builds the name of this instance.
        /// </param>
        private MadiBufferCardViewModel(short index, Func<string> createName = null)
            : base(index, AssignerRegularity.BulkIO, createName)
        {
            // Each buffer card port sets up four redundant port pairs when it is built.
            this.BuildRedundantPortPairs(4);
        }

        /// <summary>
        /// Initialises the <see cref="MadiBufferCardViewModel"/> type.
        /// </summary>
        static MadiBufferCardViewModel()
        {
            // One instance is made for every valid MADI port regularity from Min to Max inclusive;
            // e.g. Min 1 and Max 4 give four ports.
            var firstPort = AssignerRegularityHelper.Min(AssignerRegularity.BulkIO);
            var portCount = AssignerRegularityHelper.Max(AssignerRegularity.BulkIO) - firstPort + 1;
            all = Enumerable.Range(firstPort, portCount).Select(index =>
            {
                // The index is copied into a local so that each name delegate keeps its own port
                // number.
                var i = index;
                return new MadiBufferCardViewModel((short)i, () => CreateName(i));
            }).ToArray();
            // Two groups of widthScale ports each: group 1 takes the first two ports and group 2
            // the next two. Any ports after the fourth are in no group.
            allGrouped = new[]
            {
                new GroupedMadiBufferCardViewModel(1, All.Take(widthScale)),
                new GroupedMadiBufferCardViewModel(2, All.Skip(widthScale).Take(widthScale))
            };
        }
        /// <summary>
        /// Creates the name of the physical MADI port for the specified MADI port index.
        /// </summary>
        /// <param name="index">
        /// The MADI port index for which to derive a name.
        /// </param>
        /// <returns>
        /// A port name.
        /// </returns>
        private static string CreateName(int index)
        {
            // CreateName runs from a name delegate, so an invalid index is only caught when the
            // name is first requested.
            PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(AssignerRegularity.BulkIO, index));
            StringBuilder sb = new StringBuilder(classification);
            sb.Append(" ");
            // The suffix is the host name for the group card that holds this port, e.g. "MADI "
            // followed by that host name.
            sb.Append(GroupedMadiBufferCardHelper.GetHostName(GroupedMadiBufferCardHelper.PerMadiCardToGroupCardNumber(index)));
            return sb.ToString();
        }
        #endregion ViewModel class.
    }
}
