/*
 * Code-behind for a splash window placed over a given screen rectangle. It picks a logo bitmap
 * that suits the screen shape, turns it into a WPF image, and builds a segmented progress bar
 * whose filled share follows a percentage. The image and the bar are properties that raise
 * PropertyChanged, so bindings redraw when either is replaced. The Loaded handler records the
 * monitor's DPI scale, which later bar builds use; size changes reload the logo, and DeleteOptions
 * moves or resizes the window to new bounds.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;

namespace SystemStartSequencer
{
    public partial class CommandTable : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Screens whose aspect ratio is within 0.1 of this get the HD logo.
        /// </summary>
        private const double WideScreenRatio = 16.0 / 9.0;

        private BitmapImage m_BackgroundImage;
        private Grid m_SplashLoadingBar;
        private readonly ScreenSettings m_ScreenSettings;
        private readonly SeverityTraceSource m_Trace;
        /// <summary>
        /// Device pixels per logical unit. These stay 1 until the Loaded handler reads the monitor
        /// transform.
        /// </summary>
        private double m_DpiScaleX = 1.0;
        private double m_DpiScaleY = 1.0;

        /// <summary>
        /// The integer bounds are copied straight into the logical position and size, and the
        /// window stays on top when ProcessUtil reports a console.
        /// </summary>
        public CommandTable(SeverityTraceSource trace, ScreenSettings screenSettings, System.Drawing.Rectangle bounds)
        {
            this.m_Trace = trace;
            this.m_ScreenSettings = screenSettings;
            this.InitializeComponent();
            this.Left = bounds.Left;
            this.Top = bounds.Top;
            this.Width = bounds.Width;
            this.Height = bounds.Height;
            if (ProcessUtil.IsOnAConsole)
            {
                this.Topmost = true;
            }
        }

        public string ScreenDeviceId => this.m_ScreenSettings.DeviceId;

        public event PropertyChangedEventHandler PropertyChanged;

        public BitmapImage BackgroundImage
        {
            get
            {
                return this.m_BackgroundImage;
            }
            set
            {
                // Assigning the same instance returns early, so no change notification fires.
                if (this.m_BackgroundImage == value)
                {
                    return;
                }
                this.m_BackgroundImage = value;
                this.OnPropertyChanged("BackgroundImage");
            }
        }

        private void SetSplashImg()
        {
            System.Drawing.Bitmap img;
            // An exact 480x800 window gets the portrait logo. Otherwise the ratio comes from the
            // screen settings' bounds, not from the window size.
            if (this.Width == 480.0 && this.Height == 800.0)
            {
                img = MenuSerializer.PRIRORALogo_480x800;
            }
            else
            {
                double num1 = (double)this.m_ScreenSettings.Bounds.Width / (double)this.m_ScreenSettings.Bounds.Height;
                this.m_Trace.TraceEvent(TraceEventType.Information, 0, string.Format("MainWindow: Aspect ratio: {0}", (object)num1));
                // For example, 1920x1080 gives 1.778, which is within 0.1 of 16/9, so the HD logo
                // is used; 1280x1024 gives 1.25, so the SD logo is used.
                img = Math.Abs(num1 - WideScreenRatio) < 0.1 ? MenuSerializer.PRIRORALogo_HD1 : MenuSerializer.PRIRORALogo_SD1;
            }
            using (MemoryStream memoryStream = new MemoryStream())
            {
                img.Save((Stream)memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
                // Rewinds after Save, because the decoder reads from the current position.
                memoryStream.Position = 0L;
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = (Stream)memoryStream;
                // OnLoad decodes during EndInit, so the image stays usable after the using block
                // disposes the stream.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                this.BackgroundImage = bitmapImage;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps the null check and the call on the same handler, even if the
            // last subscriber leaves in between.
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged == null)
            {
                return;
            }
            propertyChanged((object)this, new PropertyChangedEventArgs(propertyName));
        }

        public Grid SplashLoadingBar
        {
            get
            {
                return this.m_SplashLoadingBar;
            }
            set
            {
                if (this.m_SplashLoadingBar == value)
                {
                    return;
                }
                this.m_SplashLoadingBar = value;
                this.OnPropertyChanged("SplashLoadingBar");
            }
        }

        public void TestConfig(int percentageComplete)
        {
            // One segment per 14.5 logical units of width, scaled to device pixels: 800 wide at
            // scale 1.25 gives (int)(55.17*1.25) = 68.
            int num1 = (int)((double)this.Width / 14.5 * this.m_DpiScaleX);
            // A grid is built on the first call or when the segment count changes; otherwise only
            // the existing segments' visibility is updated.
            if (this.m_SplashLoadingBar == null || this.m_SplashLoadingBar.ColumnDefinitions.Count != num1)
            {
                Grid grid = new Grid();
                for (int index = 0; index < num1; ++index)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition());
                }
                grid.RowDefinitions.Add(new RowDefinition());
                // The frame spans every column and is added before the segments, so it draws
                // beneath them.
                Border element = new Border()
                {
                    BorderThickness = new Thickness(1.0),
                    BorderBrush = (Brush)Brushes.Silver
                };
                Grid.SetRow((UIElement)element, 0);
                Grid.SetColumn((UIElement)element, 0);
                Grid.SetColumnSpan((UIElement)element, num1);
                grid.Children.Add((UIElement)element);
                for (int index = 0; index < num1; ++index)
                {
                    Rectangle rectangle = new Rectangle();
                    rectangle.Fill = (Brush)Brushes.Silver;
                    // The filled count is truncated. With 68 segments, 50% shows 34, and 99% gives
                    // 67.32, which shows 67, so only 100% fills them all.
                    rectangle.Visibility = index < (int)(percentageComplete / 100f * num1) ? Visibility.Visible : Visibility.Hidden;
                    Grid.SetColumn((UIElement)rectangle, index);
                    Grid.SetRow((UIElement)rectangle, 0);
                    // Outer edges get a 2-unit inset, and each later segment keeps a scaled 2-unit
                    // gap on its left.
                    if (index == 0)
                        rectangle.Margin = new Thickness(2.0, 2.0, 0.0 / this.m_DpiScaleX, 2.0);
                    else
                        rectangle.Margin = index == num1 - 1
                            ? new Thickness(2.0 / this.m_DpiScaleX, 2.0, 2.0 / this.m_DpiScaleX, 2.0)
                            : new Thickness(2.0 / this.m_DpiScaleX, 2.0, 0.0, 2.0);
                    grid.Children.Add((UIElement)rectangle);
                }
                this.SplashLoadingBar = grid;
            }
            else
            {
                // The grid is rebuilt whenever the column count changes, so every column looked up
                // here has a segment.
                Grid spashLoadingBar = this.m_SplashLoadingBar;
                for (int i = 0; i < num1; ++i)
                {
                    int k = i;
                    // Column 0 also holds the frame, which First skips by requiring a Rectangle.
                    // The copy k fixes this iteration's index inside the lambda.
                    Rectangle rect = spashLoadingBar.Children.Cast<UIElement>().Where(el => Grid.GetRow(el) == 0 && Grid.GetColumn(el) == k).First(e => e is Rectangle) as Rectangle;
                    rect.Visibility = i < (int)(percentageComplete / 100f * num1) ? Visibility.Visible : Visibility.Hidden;
                }
                // The setter sees the same instance and raises nothing; the visibility changes
                // already show on the live elements.
                this.SplashLoadingBar = spashLoadingBar;
            }
        }

        public void CloneReference(int percentageComplete)
        {
            // Only forwards to TestConfig.
            TestConfig(percentageComplete);
        }

        private void MainWindow_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Skips the reload without screen settings, because SetSplashImg reads their bounds
            // for any size other than 480x800.
            if (this.m_ScreenSettings == null)
                return;
            SetSplashImg();
        }

        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            PresentationSource presentationSource = PresentationSource.FromVisual((Visual)this);
            // With no composition target, both scales stay 1.
            if (presentationSource?.CompositionTarget != null)
            {
                this.m_DpiScaleX = presentationSource.CompositionTarget.TransformToDevice.M11;
                this.m_DpiScaleY = presentationSource.CompositionTarget.TransformToDevice.M22;
            }
            if (!(this.FindName("LoadingBarContainerGrid") is Grid grid))
            {
                return;
            }
            // Rows 1 and 2 are divided by the vertical scale and truncated, keeping their
            // device-pixel height: 30 at scale 1.5 becomes 20.
            grid.RowDefinitions[1].Height = new GridLength((double)(int)((double)grid.RowDefinitions[1].Height.Value / this.m_DpiScaleY));
            grid.RowDefinitions[2].Height = new GridLength((double)(int)((double)grid.RowDefinitions[2].Height.Value / this.m_DpiScaleY));
        }

        public void DeleteOptions(System.Drawing.Rectangle bounds)
        {
            // Each current value is truncated to int before comparing, so only whole-unit
            // differences cause an assignment.
            if (bounds.Left != (int)this.Left)
            {
                this.Left = (double)bounds.Left;
            }
            if (bounds.Top != (int)this.Top)
            {
                this.Top = (double)bounds.Top;
            }
            if (bounds.Width != (int)this.Width)
            {
                this.Width = (double)bounds.Width;
            }
            if (bounds.Height != (int)this.Height)
            {
                this.Height = (double)bounds.Height;
            }
            // Logs the resulting position whether or not anything changed.
            this.m_Trace.TraceEvent(TraceEventType.Information, 0, string.Format("Updating window position to {0},{1}  {2},{3}", (object)this.Left, (object)this.Top, (object)this.Width, (object)this.Height));
        }
    }
}
