/*
 * Declares a content control that holds an array of meter view models, an array of label strings
 * and a selection flag as dependency properties, for its template and bindings to read. None of
 * these properties has a change callback, and the class has no logic of its own, so the values are
 * stored state only.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class AutoMixOverviewMeterControl : ContentControl
    {
        public AutoMixOverviewMeterControl()
        {
        }

        #region OverviewMeters Dependency Property

        /// <summary>
        /// Defaults to null. Change notification compares the array reference, so replacing an
        /// element inside the same array does not notify bindings; assign a new array instead. The
        /// labels array below behaves the same way.
        /// </summary>
        public static readonly DependencyProperty OverviewMetersProperty =
            DependencyProperty.Register(
                nameof(OverviewMeters),
                typeof(MeterViewModel[]),
                typeof(AutoMixOverviewMeterControl),
                new PropertyMetadata(null));

        public MeterViewModel[] OverviewMeters
        {
            get => (MeterViewModel[])GetValue(OverviewMetersProperty);
            set => SetValue(OverviewMetersProperty, value);
        }

        #endregion OverviewMeters Dependency Property

        #region IsSelected Dependency Property

        /// <summary>
        /// Defaults to false and has no side effect in this class.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(
                nameof(IsSelected),
                typeof(bool),
                typeof(AutoMixOverviewMeterControl),
                new PropertyMetadata(false));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        #endregion IsSelected Dependency Property

        #region OverviewMeterLabels Dependency Property

        public static readonly DependencyProperty OverviewMeterLabelsProperty =
            DependencyProperty.Register(
                nameof(OverviewMeterLabels),
                typeof(string[]),
                typeof(AutoMixOverviewMeterControl),
                new PropertyMetadata(null));

        public string[] OverviewMeterLabels
        {
            get => (string[])GetValue(OverviewMeterLabelsProperty);
            set => SetValue(OverviewMeterLabelsProperty, value);
        }

        #endregion OverviewMeterLabels Dependency Property
    }
}
