/*
 * Keeps two markers over the XY and YZ planes placed to show the X, Y and Z values of the
 * AmbisonicsEncoderViewModel in the DataContext. Positions are recomputed when the data context
 * changes, when the view model reports an X, Y or Z change, and when either plane is resized,
 * because the margins depend on the planes' actual sizes. With no view model, both markers go back
 * to the origin.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.Effects.ViewModels;
using PRIRORA.Effects.ViewModels.Tools;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Tools
{
    /// <summary>
    /// Interaction logic for AmbisonicsEncoderControl.xaml
    /// </summary>
    public partial class AmbisonicsEncoderControl : UserControl
    {
        private AmbisonicsEncoderViewModel _ambisonicsEncoderViewModel;

        public AmbisonicsEncoderControl()
        {
            InitializeComponent();
            // Before layout, ActualWidth is zero, so these placements only hold until the
            // SizeChanged handlers run them again.
            PositionXy(0, 0);
            PositionYz(0, 0);
            DataContextChanged += OnDataContextChanged;
            m_XyPlane.SizeChanged += OnXyPlaneSizeChanged;
            m_YzPlane.SizeChanged += OnYzPlaneSizeChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_ambisonicsEncoderViewModel != null)
            {
                // Unhooks the previous view model so that its changes no longer move the markers.
                _ambisonicsEncoderViewModel.PropertyChanged -= OnVmPropertyChanged;
            }
            _ambisonicsEncoderViewModel = DataContext as AmbisonicsEncoderViewModel;
            if (_ambisonicsEncoderViewModel == null)
            {
                PositionXy(0, 0);
                PositionYz(0, 0);
                return;
            }
            _ambisonicsEncoderViewModel.PropertyChanged += OnVmPropertyChanged;
            PositionXy(_ambisonicsEncoderViewModel.X, _ambisonicsEncoderViewModel.Y);
            PositionYz(_ambisonicsEncoderViewModel.Y, _ambisonicsEncoderViewModel.Z);
        }

        private void OnVmPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Y appears on both planes, so a Y change updates both markers.
            if (args.PropertyName == "X" || args.PropertyName == "Y")
            {
                PositionXy(_ambisonicsEncoderViewModel.X, _ambisonicsEncoderViewModel.Y);
            }
            if (args.PropertyName == "Y" || args.PropertyName == "Z")
            {
                PositionYz(_ambisonicsEncoderViewModel.Y, _ambisonicsEncoderViewModel.Z);
            }
        }

        private void OnXyPlaneSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            if (_ambisonicsEncoderViewModel == null)
            {
                PositionXy(0, 0);
                return;
            }
            PositionXy(_ambisonicsEncoderViewModel.X, _ambisonicsEncoderViewModel.Y);
        }

        private void OnYzPlaneSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            if (_ambisonicsEncoderViewModel == null)
            {
                PositionYz(0, 0);
                return;
            }
            PositionYz(_ambisonicsEncoderViewModel.Y, _ambisonicsEncoderViewModel.Z);
        }

        private void PositionXy(double x, double y)
        {
            // A value of 1 maps to margin 0, 0 to the centre and -1 to the far edge. For example,
            // on a plane 201 wide, y 0 gives a left margin of 100 and y -1 gives 200. The
            // horizontal offset comes from y and the vertical one from x.
            m_XyPlaneMarker.Margin = new Thickness(
                0.5 * (m_XyPlane.ActualWidth - 1) * (1 - y),
                0.5 * (m_XyPlane.ActualHeight - 1) * (1 - x),
                0, 0);
        }

        private void PositionYz(double y, double z)
        {
            m_YzPlaneMarker.Margin = new Thickness(
                0.5 * (m_YzPlane.ActualWidth - 1) * (1 - y),
                0.5 * (m_YzPlane.ActualHeight - 1) * (1 - z),
                0, 0);
        }
    }
}
