/*
 * Turns a source direction, given as azimuth and elevation in degrees, into a unit direction
 * vector X, Y, Z, and holds gain, normalization and channel-ordering controls next to it. The
 * constructor creates the children, subscribes to input-value changes of azimuth and elevation,
 * and computes the vector once so it matches the starting inputs. Each later change recomputes
 * only the components that depend on the changed angle. Each component setter raises
 * PropertyChanged only when its value actually differs. LoadInScope registers the eight children
 * with an assigner scope by name.
 */
#region Using Directives

using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using System;
using System.Collections.Generic;

using static System.Math;

#endregion

namespace PRIRORA.Effects.ViewModels.Tools
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class AmbisonicsEncoderViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Fields

        // Source Direction
        readonly SelectableRealAssignerControlData azimuth, elevation, gain;

        // Channel Normalization
        readonly LedSwitchAssignerControlViewModel normFuMa;
        readonly LedSwitchAssignerControlViewModel norm3D;
        readonly LedSwitchAssignerControlViewModel semiNorm3D;

        // Ambisonic Channel Ordering
        readonly LedSwitchAssignerControlViewModel fuMaOrder;
        readonly LedSwitchAssignerControlViewModel acnOrder;

        // Calculated Direction Vector
        double x, y, z;

        #endregion

        #region Constructors

        public AmbisonicsEncoderViewModel()
        {
            base.AddChildren(new ViewModel[] {
                azimuth = new SelectableRealAssignerControlData(), elevation = new SelectableRealAssignerControlData(), gain = new SelectableRealAssignerControlData(),
                normFuMa = new LedSwitchAssignerControlViewModel(), norm3D = new LedSwitchAssignerControlViewModel(), semiNorm3D = new LedSwitchAssignerControlViewModel(),
                fuMaOrder = new LedSwitchAssignerControlViewModel(), acnOrder = new LedSwitchAssignerControlViewModel()
            });

            // The subscriptions come after the array so that the fields are already assigned.
            // Gain, normalization and ordering are not watched, because the vector depends on the
            // two angles only.
            Azimuth.RealValueViewModel.Value.InputValueChanged += OnAzimuthChanged;
            Elevation.RealValueViewModel.Value.InputValueChanged += OnElevationChanged;

            // This initial computation makes the vector match the starting inputs. Without it, X,
            // Y and Z would stay 0 until the first angle change, even though azimuth 0 and
            // elevation 0 give (1, 0, 0).
            UpdateX();
            UpdateY();
            UpdateZ();
        }

        #endregion

        #region Properties
       
        #region Source Direction

        public SelectableRealAssignerControlData Azimuth { get { return azimuth; } }
        public SelectableRealAssignerControlData Elevation { get { return elevation; } }
        public SelectableRealAssignerControlData Gain { get { return gain; } }

        #endregion

        #region Channel Normalization

        public LedSwitchAssignerControlViewModel NormFuMa { get { return normFuMa; } }
        public LedSwitchAssignerControlViewModel Norm3D { get { return norm3D; } }
        public LedSwitchAssignerControlViewModel SemiNorm3D { get { return semiNorm3D; } }

        #endregion

        #region Ambisonic Channel Ordering

        public LedSwitchAssignerControlViewModel FuMaOrder { get { return fuMaOrder; } }
        public LedSwitchAssignerControlViewModel AcnOrder { get { return acnOrder; } }

        #endregion

        #region Calculated Direction Vector
        
        public double X
        {
            get { return x; }
            set
            {
                // double.Equals treats NaN as equal to NaN, unlike ==, so a component that stays
                // NaN does not raise the notification again.
                if (!x.Equals(value))
                {
                    x = value;
                    OnPropertyChanged("X");
                }
            }
        }

        public double Y
        {
            get { return y; }
            set
            {
                if (!y.Equals(value))
                {
                    y = value;
                    OnPropertyChanged("Y");
                }
            }
        }

        public double Z
        {
            get { return z; }
            set
            {
                if (!z.Equals(value))
                {
                    z = value;
                    OnPropertyChanged("Z");
                }
            }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Z is sin(elevation) alone, so an azimuth change leaves it untouched.
        /// </summary>
        void OnAzimuthChanged(object sender, EventArgs e)
        {
            UpdateX();
            UpdateY();
        }

        void OnElevationChanged(object sender, EventArgs e)
        {
            UpdateX();
            UpdateY();
            UpdateZ();
        }

        /// <summary>
        /// For example, 180 gives PI and 90 gives PI/2.
        /// </summary>
        private double DegreesToRadians(double degrees) { return PI * degrees / 180; }

        /// <summary>
        /// X = cos(az)·cos(el). With azimuth 90 and elevation 0, X is cos(PI/2), which is about
        /// 6e-17 rather than exactly 0, because PI/2 is not exact as a double.
        /// </summary>
        void UpdateX()
        {
            double azimuthRads = DegreesToRadians(Azimuth.RealValueViewModel.Value.InputValue);
            double elevationRads = DegreesToRadians(Elevation.RealValueViewModel.Value.InputValue);

            X = Cos(azimuthRads) * Cos(elevationRads);
        }

        /// <summary>
        /// Y = sin(az)·cos(el), so azimuth 90 and elevation 0 give 1. At elevation 90 or -90, X and
        /// Y both shrink to about 0 whatever the azimuth.
        /// </summary>
        void UpdateY()
        {
            double azimuthRads = DegreesToRadians(Azimuth.RealValueViewModel.Value.InputValue);
            double elevationRads = DegreesToRadians(Elevation.RealValueViewModel.Value.InputValue);

            Y = Sin(azimuthRads) * Cos(elevationRads);
        }

        void UpdateZ()
        {
            double elevationRads = DegreesToRadians(Elevation.RealValueViewModel.Value.InputValue);

            Z = Sin(elevationRads);
        }

        /// <summary>
        /// Loads the scoped children through the base class, then registers each of the eight
        /// children under a name matching its property. A child listed twice would make the
        /// dictionary initializer throw ArgumentException.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)

        {
            base.LoadAllScopedChildren(assignerScope);

            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, String>
            {
                { Azimuth, "Azimuth" },
                { Elevation, "Elevation" },
                { Gain, "Gain" },
                { NormFuMa, "NormFuMa" },
                { Norm3D, "Norm3D" },
                { SemiNorm3D, "SemiNorm3D" },
                { FuMaOrder, "FuMaOrder" },
                { AcnOrder, "AcnOrder" }
            });
        }

        #endregion
    }
}
