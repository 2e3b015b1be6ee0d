/*
 * Lays out a horizontal bar of three segments whose widths are proportional to fixed cue
 * durations, so together they fill the segment grid. Widths are recomputed from the grid's current
 * actual width when the control loads and whenever its render size changes. Each segment's left
 * offset is exposed through dependency properties for the markup to position the rectangles, and
 * brush properties colour the segments and progress indicator.
 */
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for BlitsGeneratorProgressMeterBar.xaml.
    /// </summary>
    public partial class BlitsGeneratorProgressMeterBar
    {
        /// <summary>
        /// Durations share totalCue's unit; 4800 + 5400 + 3200 = 13400, which equals totalCue, so
        /// the three ratios add up to 1 and the segments span the whole grid.
        /// </summary>
        public const int SurroundIdentDuration = 4800;
        public const int StereoIdentDuration = 5400;
        public const int PhaseCheckDuration = 3200;

        /// <summary>
        /// Denominator for every duration ratio, set once in the constructor; it has to stay
        /// nonzero and equal to the constants' sum, or the segments under- or overfill the grid.
        /// </summary>
        private readonly int totalCue;

        #region Properties/Fields

        /// <summary>
        /// Left offsets of the three segments, written only by UpdateSegmentLayout; registered
        /// without metadata, so they read 0 until the first layout update.
        /// </summary>
        public static readonly DependencyProperty Ident51RectLeftProperty = DependencyProperty.Register("Ident51RectLeft", typeof(double), typeof(BlitsGeneratorProgressMeterBar));
        public static readonly DependencyProperty IdentStereoRectLeftProperty = DependencyProperty.Register("IdentStereoRectLeft", typeof(double), typeof(BlitsGeneratorProgressMeterBar));
        public static readonly DependencyProperty PhaseCheckRectLeftProperty = DependencyProperty.Register("PhaseCheckRectLeft", typeof(double), typeof(BlitsGeneratorProgressMeterBar));

        /// <summary>
        /// Segment and indicator brushes default to null, so nothing is painted with them until a
        /// value is set.
        /// </summary>
        public static readonly DependencyProperty IdentPhaseCheckSegmentBrushProperty = DependencyProperty.Register("IdentPhaseCheckSegmentBrush", typeof(Brush), typeof(BlitsGeneratorProgressMeterBar), new PropertyMetadata(null));
        public static readonly DependencyProperty IdentStereoSegmentBrushProperty = DependencyProperty.Register("IdentStereoSegmentBrush", typeof(Brush), typeof(BlitsGeneratorProgressMeterBar), new PropertyMetadata(null));
        public static readonly DependencyProperty Ident51SegmentBrushProperty = DependencyProperty.Register("Ident51SegmentBrush", typeof(Brush), typeof(BlitsGeneratorProgressMeterBar), new PropertyMetadata(null));
        public static readonly DependencyProperty ProgressIndicatorBrushProperty = DependencyProperty.Register("ProgressIndicatorBrush", typeof(Brush), typeof(BlitsGeneratorProgressMeterBar), new PropertyMetadata(null));

        public double Ident51RectLeft
        {
            get => (double)GetValue(Ident51RectLeftProperty);
            set => SetValue(Ident51RectLeftProperty, value);
        }
        public double IdentStereoRectLeft
        {
            get => (double)GetValue(IdentStereoRectLeftProperty);
            set => SetValue(IdentStereoRectLeftProperty, value);
        }
        public double PhaseCheckRectLeft
        {
            get => (double)GetValue(PhaseCheckRectLeftProperty);
            set => SetValue(PhaseCheckRectLeftProperty, value);
        }

        public Brush IdentPhaseCheckSegmentBrush
        {
            get => (Brush)GetValue(IdentPhaseCheckSegmentBrushProperty);
            set => SetValue(IdentPhaseCheckSegmentBrushProperty, value);
        }
        public Brush IdentStereoSegmentBrush
        {
            get => (Brush)GetValue(IdentStereoSegmentBrushProperty);
            set => SetValue(IdentStereoSegmentBrushProperty, value);
        }
        public Brush Ident51SegmentBrush
        {
            get => (Brush)GetValue(Ident51SegmentBrushProperty);
            set => SetValue(Ident51SegmentBrushProperty, value);
        }
        public Brush ProgressIndicatorBrush
        {
            get => (Brush)GetValue(ProgressIndicatorBrushProperty);
            set => SetValue(ProgressIndicatorBrushProperty, value);
        }

        #endregion

        public BlitsGeneratorProgressMeterBar()
        {
            InitializeComponent();
            totalCue = 13400;
        }

        protected override void OnLoad(object sender, RoutedEventArgs e)
        {
            base.OnLoad(sender, e);
            this.UpdateSegmentLayout();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            this.UpdateSegmentLayout();
        }

        #region Internal methods

        /// <summary>
        /// Example: with a grid 670 wide, the widths are 670*4800/13400 = 240, 670*5400/13400 = 270
        /// and 670*3200/13400 = 160, giving lefts 0, 240 and 510. Widths are set first because the
        /// left offsets are read back from them; an unmeasured grid has ActualWidth 0, so every
        /// segment stays at zero width until a later size change.
        /// </summary>
        private void UpdateSegmentLayout()
        {
            ident51Rect.Width = segmentsGrid.ActualWidth * GetDurationRatio(SurroundIdentDuration);
            identStereoRect.Width = segmentsGrid.ActualWidth * GetDurationRatio(StereoIdentDuration);
            phaseCheckRect.Width = segmentsGrid.ActualWidth * GetDurationRatio(PhaseCheckDuration);

            Ident51RectLeft = 0;
            IdentStereoRectLeft = ident51Rect.Width;
            PhaseCheckRectLeft = ident51Rect.Width + identStereoRect.Width;
        }

        /// <summary>
        /// Casting before dividing keeps integer division from truncating every ratio below 1 to 0.
        /// </summary>
        private double GetDurationRatio(int duration) => (double)duration / totalCue;

        #endregion
    }
}
