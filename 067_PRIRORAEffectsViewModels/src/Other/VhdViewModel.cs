/*
 * Builds a saturation effect view model whose label displays are optional. The constructor always
 * creates the input, clip, depth, shape, order and output gain controls and the meter, and creates
 * the five label displays only when asked. That choice is stored in hasLabelDisplays, so
 * LoadInScope registers the displays with the assigner scope only when they exist. EffectType
 * reports a fixed rack type.
 */
namespace PRIRORA.Effects.ViewModels.Other {
    using PRIRORA.UIFramework.Assigner;
    using PRIRORA.NetworkTypes;
    public class VhdViewModel : ContainerViewModel
    , ILoadsInAssignerScope
    {
        /// <summary>
        /// makeLabelViewModel defaults to false, so new VhdViewModel() leaves InputDisplay,
        /// DepthDisplay, ShapeDisplay, OrderDisplay and OutputGainDisplay null.
        /// </summary>
        public VhdViewModel(bool makeLabelViewModel = false)
        {
            this.hasLabelDisplays = makeLabelViewModel;
            this.AddChildren(new UIFramework.ViewModel[] {
                        this.Input = new SelectableRealAssignerControlData(),
                        this.Clip = new LedSwitchAssignerControlViewModel(),
                        this.Depth = new SelectableRealAssignerControlData(),
                        this.Shape = new SelectableRealAssignerControlData(),
                        this.Order = new SelectableRealAssignerControlData(),
                        this.OutputGain = new SelectableRealAssignerControlData(),
                        this.InputMeter = new MeterViewModel() {
                            MaxDisplayBars = 3
                        }});
            // The displays are assigned and added as children in one step, just as the core
            // controls are.
            if (makeLabelViewModel)
            {
                        this.AddChildren(new[] {
                                    this.InputDisplay = new LabelDisplayViewModel(),
                                    this.DepthDisplay = new LabelDisplayViewModel(),
                                    this.ShapeDisplay = new LabelDisplayViewModel(),
                                    this.OrderDisplay = new LabelDisplayViewModel(),
                                    this.OutputGainDisplay = new LabelDisplayViewModel()});
            }
        }
        public EffectsRackType EffectType { get {
                return EffectsRackType.VHDSaturate;
            } }
        public SelectableRealAssignerControlData Input { get; private set; }
        public LedSwitchAssignerControlViewModel Clip { get; private set; }
        public SelectableRealAssignerControlData Depth { get; private set; }
        public SelectableRealAssignerControlData Shape { get; private set; }
        public SelectableRealAssignerControlData Order { get; private set; }
        public SelectableRealAssignerControlData OutputGain { get; private set; }
        public MeterViewModel InputMeter { get; private set; }
        public LabelDisplayViewModel InputDisplay { get; private set; }
        public LabelDisplayViewModel DepthDisplay { get; private set; }
        public LabelDisplayViewModel ShapeDisplay { get; private set; }
        public LabelDisplayViewModel OrderDisplay { get; private set; }
        public LabelDisplayViewModel OutputGainDisplay { get; private set; }
        /// <summary>
        /// Copied from the constructor argument and never changed afterwards, so LoadInScope
        /// registers exactly the displays the constructor created.
        /// </summary>
        private readonly bool hasLabelDisplays;
        public void LoadInScope(AssignerScope assignerScope)
        {
            // The core controls are registered under names that partly differ from the properties:
            // Depth becomes "Effect", Shape becomes "Curve" and OutputGain becomes "Output".
            assignerScope.BuildAssignerControls(new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string> {
                {   Input, "Input" },   
                {   Clip, "Clip" },
                {   Depth, "Effect" },
                {   Shape, "Curve" },
                {   Order, "Order" },
                {   OutputGain, "Output" },
                {   InputMeter, "InputMeter" }});
            // Without this check, the null display properties would become dictionary keys, and
            // Dictionary throws ArgumentNullException on a null key. For example, an instance
            // built with new VhdViewModel(false) would fail at its first display entry.
            if (this.hasLabelDisplays)
            {
                // The display names append "Display" to the renamed core names, so DepthDisplay is
                // registered as "EffectDisplay" and OutputGainDisplay as "OutputDisplay".
                assignerScope.BuildAssignerControls(new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string> {
                    {   InputDisplay, "InputDisplay" },
                    {   DepthDisplay, "EffectDisplay" },
                    {   ShapeDisplay, "CurveDisplay" },
                    {   OrderDisplay, "OrderDisplay" },
                    {   OutputGainDisplay, "OutputDisplay" }});
            }
        }
    }
}
