/*
 * Drives a radial graph of up to eight legs from prepare data. Each node info list it receives is
 * compared with the current one and, when it differs, is spread over a fixed set of eight leg view
 * models that carry a label, an angle and a visibility flag. The constructor builds the zoom
 * control and the legs once. HandlePrepare feeds NodeInfoList, whose setter updates the legs,
 * raises the property change and then NodeInfoListChanged. LoadInScope registers the graph and
 * zoom by name and then loads the legs, and each leg registers its own button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework;
using System.Collections.ObjectModel;


namespace PRIRORA.Effects.ViewModels.Tools.PhaseScope
{
    public class JellyfishGraphViewModel : AssignerControlViewModel, ILoadsInAssignerScope
    {
        public const int NumberOfLegs = 8;

        public JellyfishGraphViewModel()
        {
            AddChildren(ZoomVm = new RealAssignerControlViewModel());

            // Enumerable.Range starts at 1, so subtracting one numbers the legs 0 through 7, and
            // these must match the LegNum values carried by the node infos.
            LegSelect = CreateReadOnlyCollection(NumberOfLegs, number => new LegSelectVm { LegNumber = number - 1 });
            AddChildren(LegSelect);
        }

        public RealAssignerControlViewModel ZoomVm { get; private set; }

        public ReadOnlyObservableCollection<LegSelectVm> LegSelect { get; private set; }

        public List<JellyfishGraphPrepareEventArgs.NodeInfo> NodeInfoList
        {
            get { return mNodeInfoList; }
            set
            {
                // The first assignment always goes through; after that, the list is only replaced
                // when its elements differ in order or by NodeInfo's own equality, so resending
                // equal data updates no legs and raises no events.
                if (mNodeInfoList == null || !mNodeInfoList.SequenceEqual(value))
                {
                    mNodeInfoList = value;
                    // Legs are refreshed before either notification, so property-change listeners
                    // and NodeInfoListChanged subscribers already see the new leg state.
                    UpdateLegs();
                    OnPropertyChanged("NodeInfoList");
                    OnNodeInfoListChanged();
                }
            }
        }

        private void UpdateLegs()
        {
            foreach (var legChild in LegSelect)
            {
                var child = legChild;
                // Find returns the first match, so if two entries share a LegNum only the first is
                // used; a leg with no entry gets null and is cleared below.
                var nodeInfo = NodeInfoList.Find(info => info.LegNum == child.LegNumber);
                if (nodeInfo == null)
                {
                    // A leg without data is hidden, and its angle is reset to 0, which leaves
                    // TransformAngle at 0 and ButtonTransformAngle at -360.
                    legChild.LegLabel = string.Empty;
                    legChild.TransformAngle = 0.0;
                    legChild.IsToBeRendered = false;
                }
                else
                {
                    legChild.LegLabel = nodeInfo.Label;
                    legChild.TransformAngle = nodeInfo.DisplayAngle;
                    legChild.IsToBeRendered = true;
                }
            }
        }

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            // Prepare arguments of any other type are ignored, leaving the current legs untouched.
            var val = e as JellyfishGraphPrepareEventArgs;
            if (val == null)
            {
                return;
            }

            NodeInfoList = val.NodeInfoList;
        }

        public event EventHandler NodeInfoListChanged;

        protected virtual void OnNodeInfoListChanged()
        {
            // The handler is read into a local once, so it is not re-read from the field between
            // the null check and the call.
            var nodeInfoListChanged = NodeInfoListChanged;
            nodeInfoListChanged?.Invoke(this, EventArgs.Empty);
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {this, "Graph"},
                {ZoomVm, "Zoom"}
            });
            // The legs load after the graph and zoom controls, and each leg builds its own button
            // in its LoadInScope.
            assignerScope.Load(LegSelect);
        }

        private static ReadOnlyObservableCollection<T> CreateReadOnlyCollection<T>(int count, Func<int, T> factory)
        {
            // With count 8 the factory is called with 1 through 8, so the collection holds the 8
            // items in that order, and callers cannot add or remove items.
            return new ReadOnlyObservableCollection<T>(new ObservableCollection<T>(Enumerable.Range(1, count).Select(factory)));
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Subscribers are dropped only on explicit disposal; the finally block makes
                    // sure base disposal still runs if this throws.
                    NodeInfoListChanged = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private List<JellyfishGraphPrepareEventArgs.NodeInfo> mNodeInfoList;
    }

    public class LegSelectVm : AssignerControlViewModel, ILoadsInAssignerScope
    {
        public LegSelectVm()
        {
            LegButton = new LedSwitchAssignerControlViewModel();
            AddChildren(LegButton);
        }

        public LedSwitchAssignerControlViewModel LegButton { get; set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The control name embeds the zero-based leg number, for example leg 3 gives
            // "LegSelectButton3", so LegNumber must be set before the scope loads this leg.
            assignerScope.BuildAssignerControl(LegButton, "LegSelectButton" + LegNumber);
        }

        public int LegNumber
        {
            get { return mLegNumber; }
            // Unlike the other properties, this one raises no change notification; it is only set
            // when the leg is created.
            set { mLegNumber = value; }
        }

        public string LegLabel
        {
            get { return mLegLabel; }
            set
            {
                mLegLabel = value;
                OnPropertyChanged("LegLabel");
            }
        }

        public bool IsToBeRendered
        {
            get { return mLegIsToBeRendered; }
            set
            {
                mLegIsToBeRendered = value;
                OnPropertyChanged("IsToBeRendered");
            }
        }

        public double TransformAngle
        {
            get { return mTransformAngle; }
            set
            {
                // The getter returns the negated input, and the button angle is the input minus
                // 360. For example, setting 90 stores -90 and sets the button angle to -270, so
                // the two always sum to -360.
                mTransformAngle = -value;
                // This assignment raises ButtonTransformAngle's notification before
                // TransformAngle's own.
                ButtonTransformAngle = (-(360.0 - value));
                OnPropertyChanged("TransformAngle");
            }
        }

        public double ButtonTransformAngle
        {
            get { return mButtonTransformAngle; }
            set
            {
                mButtonTransformAngle = value;
                OnPropertyChanged("ButtonTransformAngle");
            }
        }

        private string mLegLabel;
        private int mLegNumber;
        private bool mLegIsToBeRendered;
        private double mTransformAngle;
        private double mButtonTransformAngle;
    }
}
