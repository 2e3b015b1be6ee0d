/*
 * Turns Lissajous prepare data into graph settings: a config struct pairing the first meter entry
 * with the number of points per meter packet, plus the X and Y axis labels. Each setter raises a
 * change notification only when the value actually differs. LoadInScope registers the graph itself
 * as "Graph" and its zoom control as "Zoom".
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework;

namespace PRIRORA.Effects.ViewModels.Tools.PhaseScope
{
    public class LissajousGraphViewModel : AssignerControlViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// A value type, so GraphConfig hands out copies, and changing a field of a copy changes
        /// nothing here.
        /// </summary>
        public struct LissajousGraphConfigStruct
        {
            public MeterEntry m_firstMeter;
            public int m_numPointsPerMeterPacket;
        }

        public LissajousGraphViewModel()
        {
            AddChildren(ZoomVm = new RealAssignerControlViewModel());
        }

        public RealAssignerControlViewModel ZoomVm { get; private set; }

        public LissajousGraphConfigStruct GraphConfig
        {
            get { return mGraphConfig; }
            set
            {
                // Struct Equals compares field by field, so a repeated prepare with the same meter
                // entry and point count raises no notification.
                if (!mGraphConfig.Equals(value))
                {
                    mGraphConfig = value;
                    OnPropertyChanged("GraphConfig");
                }
            }
        }

        public string XLabel
        {
            get { return mXLabel; }
            set
            {
                // String inequality compares by value and accepts null, so setting the same text
                // again, or null twice, does nothing.
                if (mXLabel != value)
                {
                    mXLabel = value;
                    OnPropertyChanged("XLabel");
                }
            }
        }

        public string YLabel
        {
            get { return mYLabel; }
            set
            {
                if (mYLabel != value)
                {
                    mYLabel = value;
                    OnPropertyChanged("YLabel");
                }
            }
        }

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            var val = e as LissajousGraphPrepareEventArgs;
            if (val == null)
            {
                return;
            }

            // The config is assigned before the labels, so GraphConfig listeners run while the old
            // labels are still in place.
            GraphConfig = new LissajousGraphConfigStruct
            {
                m_firstMeter = val.FirstGraphMeterEntry,
                m_numPointsPerMeterPacket = val.NumGraphPoints
            };
            XLabel = val.XLabel;
            YLabel = val.YLabel;
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControl(this, "Graph");
            assignerScope.BuildAssignerControl(ZoomVm, "Zoom");
        }

        private LissajousGraphConfigStruct mGraphConfig;
        private string mXLabel;
        private string mYLabel;
    }
}
