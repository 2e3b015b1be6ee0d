/*
 * Drives a two-needle meter display. Two MeterViewModel children are created once, added to the
 * container and exposed in order through MeterNeedles. The needle brushes, the scale string and
 * two visibility flags follow the leg count. The mid-side flag and the three scale strings are
 * fixed at construction. Each change of NumLegs raises its own notification and then reapplies the
 * brush, scale and visibility rules. LoadInScope registers the same two meters with an
 * AssignerScope under names numbered by the mid-side flag.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.UIFramework.Assigner
{
    public class BbcPpmMeterViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public const int NumMeters = 2;
        /// <summary>
        /// Shared by all instances; the constructor freezes them, which as WPF Freezables makes
        /// them unmodifiable and usable from any thread.
        /// </summary>
        static readonly Brush grey = new SolidColorBrush(Color.FromRgb(242, 242, 242));
        static readonly Brush green = new SolidColorBrush(Color.FromRgb(45, 166, 57));
        static readonly Brush yellow = new SolidColorBrush(Color.FromRgb(230, 205, 80));
        static readonly Brush red = new SolidColorBrush(Color.FromRgb(234, 58, 73));

        readonly MeterViewModel[] meters;

        /// <summary>
        /// Hold the mono, left/right and mid-side constructor arguments in that order;
        /// UpdateMetersBrushAndVisibility picks one of them for MeterScale.
        /// </summary>
        private readonly string greyScale;
        private readonly string darkRedToRedScale;
        private readonly string grayToBlackScale;
        private string currentScale;
        private Brush currentBrush;
        private int numLegs;
        private readonly bool isMidSide;
        private Visibility showMeter;
        private Visibility showSecondNeedle;
        /// <summary>
        /// Chosen once in the constructor, yellow for mid-side and grey otherwise; BrushNeedle2 has
        /// no setter.
        /// </summary>
        private readonly Brush ColorForNeedle2;
        private readonly string meterScaleFrame;
        private ReadOnlyObservableCollection<MeterViewModel> meterNeedles;

        public BbcPpmMeterViewModel(string meterScaleMono = "", string meterScaleLeftRight="", string meterScaleMidSide="", string meterScaleFrame="", bool isMidSide = false)
        {
            // One array backs the container children, MeterNeedles and LoadInScope, so all three
            // see the same two instances.
            var children = this.meters = CreateMeters();
            base.AddChildren(children);

            green.Freeze();
            red.Freeze();
            yellow.Freeze();
            grey.Freeze();

            // NumLegs starts at 0 and the update method is not called here, so this state holds
            // until NumLegs first changes: mono scale, red needle for mid-side or green otherwise,
            // meter and second needle collapsed.
            this.currentScale = meterScaleMono;
            this.currentBrush = isMidSide ? red : green;
            this.ColorForNeedle2 = (isMidSide) ? yellow : grey;
            this.greyScale = meterScaleMono;
            this.darkRedToRedScale = meterScaleLeftRight;
            this.grayToBlackScale = meterScaleMidSide;
            this.meterScaleFrame = meterScaleFrame;
            this.numLegs = 0;
            this.isMidSide = isMidSide;
            this.showMeter = Visibility.Collapsed;
            this.showSecondNeedle = Visibility.Collapsed;

            this.showMeter = Visibility.Collapsed;

            UpdateAspect();
        }

        public Visibility ShowMeter
        {
            get { return this.showMeter; }
            set
            {
                if (this.showMeter != value)
                {
                    this.showMeter = value;
                    this.OnPropertyChanged("ShowMeter");
                }
            }
        }

        public Visibility SecondNeedleVisibility
        {
            get { return this.showSecondNeedle; }
            set
            {
                if (this.showSecondNeedle != value)
                {
                    this.showSecondNeedle = value;
                    this.OnPropertyChanged("SecondNeedleVisibility");
                }
            }
        }

        public string MeterScale
        {
            get
            {
                return this.currentScale;
            }
            set
            {
                if (this.currentScale != value)
                {
                    this.currentScale = value;
                    this.OnPropertyChanged("MeterScale");
                }
            }
        }

        public Brush BrushNeedle1
        {
            get
            {
                return this.currentBrush;
            }
            set
            {
                if (!this.currentBrush.Equals(value))
                {
                    this.currentBrush = value;
                    this.OnPropertyChanged("BrushNeedle1");
                }
            }
        }

        public Brush BrushNeedle2
        {
            get
            {
                return this.ColorForNeedle2;
            }
        }

        public string MeterScaleFrame
        {
            get
            {
                return this.meterScaleFrame;
            }
        }

        public int NumLegs
        {
            get
            {
                return this.numLegs;
            }
            set
            {
                if (this.numLegs != value)
                {
                    this.numLegs = value;
                    this.OnPropertyChanged("NumLegs");
                    // Runs only when the count actually changed, after the NumLegs notification.
                    this.UpdateMetersBrushAndVisibility();
                }
            }
        }

        public ReadOnlyObservableCollection<MeterViewModel> MeterNeedles
        {
            get
            {
                return this.meterNeedles;
            }

            private set
            {
                this.meterNeedles = value;
            }
        }

        static MeterViewModel[] CreateMeters()
        {
            return Enumerable.Range(0, BbcPpmMeterViewModel.NumMeters).Select((int i) => new MeterViewModel()).ToArray();
        }

        void UpdateAspect()
        {
            // Keeps construction order, index 0 then 1, behind a read-only wrapper so bindings can
            // observe but not alter the list.
            ObservableCollection<MeterViewModel> displayNeedles = new ObservableCollection<MeterViewModel>(Enumerable.Range(0, BbcPpmMeterViewModel.NumMeters).Select(GetNeedle));
            this.MeterNeedles = new ReadOnlyObservableCollection<MeterViewModel>(displayNeedles);
        }

        public void UpdateMetersBrushAndVisibility()
        {
            // With exactly one leg, a single grey needle uses the mono scale, and a mid-side meter
            // is hidden. Any other count, including 0 set back from another value, shows both
            // needles. Example: NumLegs going from 1 to 2 on a mid-side meter makes it visible
            // with grey needle 1, yellow needle 2 and the mid-side scale.
            if (NumLegs == 1)
            {
                this.BrushNeedle1 = grey;
                this.MeterScale = this.greyScale;
                this.SecondNeedleVisibility = Visibility.Collapsed;
                this.ShowMeter = this.isMidSide ? Visibility.Collapsed : Visibility.Visible;
            }
            else
            {
                this.ShowMeter = Visibility.Visible;
                this.SecondNeedleVisibility = Visibility.Visible;
                if (!this.isMidSide)
                {
                    this.BrushNeedle1 = red;
                    this.MeterScale = this.darkRedToRedScale;
                }
                else
                {
                    this.BrushNeedle1 = grey;
                    this.MeterScale = this.grayToBlackScale;
                }
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Names are Meter0 and Meter1, or Meter2 and Meter3 for mid-side; for example i = 1
            // with baseIndex 2 gives "Meter3".
            var baseIndex = this.isMidSide ? 2 : 0;
            var toRegister = Enumerable.Range(0, this.meters.Length).ToDictionary((i) => (IBuildsAssignerControl)this.meters[i], (i) => "Meter" + (i + baseIndex));

            Extensions.BuildAssignerControls(assignerScope, toRegister);
        }

        MeterViewModel GetNeedle(int i)
        {
            return this.meters[i];
        }
    }
}
