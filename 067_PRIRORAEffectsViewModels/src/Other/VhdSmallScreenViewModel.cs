/*
 * Sets up a view model for a saturation effect panel that always carries its label displays. The
 * constructor creates each control, display and the meter, and registers them as children.
 * LoadInScope later hands those same instances to an assigner scope under string names. The
 * properties have private setters and are set only in the constructor, so LoadInScope depends on
 * construction having completed.
 */
namespace PRIRORA.Effects.ViewModels.Other {
    using PRIRORA.UIFramework.Assigner;
    public class VhdSmallScreenViewModel : ContainerViewModel
    , ILoadsInAssignerScope
    {
        public VhdSmallScreenViewModel()
        {
            // Each property is assigned inside the array initializer, so the object stored in the
            // property is the same object added as a child. The input meter is limited to three
            // display bars.
            this.AddChildren(new PRIRORA.UIFramework.ViewModel[] {
                        this.Input = new SelectableRealAssignerControlData(),
                        this.InputMeter = new MeterViewModel() {
                            MaxDisplayBars = 3
                        },
                        this.Clip = new LedSwitchAssignerControlViewModel(),
                        this.Depth = new SelectableRealAssignerControlData(),
                        this.Shape = new SelectableRealAssignerControlData(),
                        this.Order = new SelectableRealAssignerControlData(),
                        this.OutputGain = new SelectableRealAssignerControlData(),
                        this.InputDisplay = new LabelDisplayViewModel(),
                        this.DepthDisplay = new LabelDisplayViewModel(),
                        this.ShapeDisplay = new LabelDisplayViewModel(),
                        this.OrderDisplay = new LabelDisplayViewModel(),
                        this.OutputGainDisplay = new LabelDisplayViewModel()});
        }
        /// <summary>
        /// Returns a fixed relative path with backslash separators, the same for every instance.
        /// </summary>
        public string VhdImage { get {
                return "Other\\VHD\\VHDsat-visual-57.png";
            } }
        public SelectableRealAssignerControlData Input { get; private set; }
        public MeterViewModel InputMeter { get; private set; }
        public LedSwitchAssignerControlViewModel Clip { get; private set; }
        public SelectableRealAssignerControlData Depth { get; private set; }
        public SelectableRealAssignerControlData Shape { get; private set; }
        public SelectableRealAssignerControlData Order { get; private set; }
        public SelectableRealAssignerControlData OutputGain { get; private set; }
        public LabelDisplayViewModel InputDisplay { get; private set; }
        public LabelDisplayViewModel DepthDisplay { get; private set; }
        public LabelDisplayViewModel ShapeDisplay { get; private set; }
        public LabelDisplayViewModel OrderDisplay { get; private set; }
        public LabelDisplayViewModel OutputGainDisplay { get; private set; }
        public void LoadInScope(AssignerScope assignerScope)
        {
            // Several registered names differ from the property names: Depth is registered as
            // "Effect", Shape as "Curve" and OutputGain as "Output", and their displays follow the
            // same renaming. The dictionary initializer would throw on a duplicate key, but every
            // entry here is a distinct object created in the constructor.
            assignerScope.BuildAssignerControls(new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string> {
                {   Input, "Input" },   
                {   InputMeter, "InputMeter" },
                {   Clip, "Clip" },
                {   Depth, "Effect" },
                {   Shape, "Curve" },
                {   Order, "Order" },
                {   OutputGain, "Output" },
                {   InputDisplay, "InputDisplay" },
                {   DepthDisplay, "EffectDisplay" },
                {   ShapeDisplay, "CurveDisplay" },
                {   OrderDisplay, "OrderDisplay" },
                {   OutputGainDisplay, "OutputDisplay" },
            });
        }
    }
}
