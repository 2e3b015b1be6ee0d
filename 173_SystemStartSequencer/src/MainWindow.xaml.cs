/*
 * Full-screen splash window for one display. The constructor and SortAction set its position and
 * size from a display rectangle. A size change picks a logo bitmap from the window size or the
 * screen's aspect ratio, and SearchQueue draws a segmented progress bar. The background and the
 * bar are exposed as properties that raise PropertyChanged. The Loaded handler records the DPI
 * scale that SearchQueue uses for the column count and margins, so a bar built before Loaded uses
 * the default scale of 1.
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
using System.Drawing;
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using SizeChangedEventArgs = System.Windows.SizeChangedEventArgs;
using Rectangle = System.Windows.Shapes.Rectangle;
using Brushes = System.Windows.Media.Brushes;
using System.Drawing.Imaging;

namespace SystemStartSequencer
{    
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window, INotifyPropertyChanged
    {
        private BitmapImage backgroundImage;
        private Grid splashLoadingBar;
        private readonly ScreenSettings screenSettings;
        private readonly SeverityTraceSource traceSource;
        /// <summary>
        /// Backing delegate for the PropertyChanged event; the accessors change it only through
        /// Interlocked.CompareExchange.
        /// </summary>
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// Device pixels per unit, read from the composition target in MainWindow_OnLoaded; 1 until
        /// then, e.g. 1.5 at 150% scaling.
        /// </summary>
        private double dpiScaleX = 1;
        private double dpiScaleY = 1;

        /// <summary>
        /// Places the window on the given rectangle after InitializeComponent. screenSettings is
        /// stored without a null check, but the size-change handler checks it.
        /// </summary>
        public MainWindow(SeverityTraceSource traceSource, ScreenSettings screenSettings, System.Drawing.Rectangle displayCoordinates)
        {
            this.traceSource = traceSource;
            this.screenSettings = screenSettings;
            InitializeComponent();

            Left = displayCoordinates.Left;
            Top = displayCoordinates.Top;
            Width = displayCoordinates.Width;
            Height = displayCoordinates.Height;            

            // Keeps the window above others only when ProcessUtil.IsOnAConsole is true.
            if (ProcessUtil.IsOnAConsole)
            {
                Topmost = true;
            }
        }

        public string ScreenDeviceId
        {
            get { return screenSettings.DeviceId; }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Lock-free add: read the delegate, combine, and swap the result in only if the
                // field still holds what was read. If another thread changed it meanwhile,
                // CompareExchange returns the newer value and the loop retries with it.
                var originalValue = propertyChanged;
                PropertyChangedEventHandler cmpval;
                do
                {
                    cmpval = originalValue;
                    PropertyChangedEventHandler newvalue = (PropertyChangedEventHandler)Delegate.Combine(cmpval, value);
                    originalValue = System.Threading.Interlocked.CompareExchange(ref propertyChanged, newvalue, cmpval);
                } while (originalValue != cmpval);
            }
            remove
            {
                var originalValue = propertyChanged;
                PropertyChangedEventHandler cmpval;
                do
                {
                    cmpval = originalValue;
                    // Same retry loop as add, using Delegate.Remove; removing a handler that is
                    // not subscribed leaves the delegate unchanged.
                    PropertyChangedEventHandler newvalue = (PropertyChangedEventHandler)Delegate.Remove(cmpval, value);
                    originalValue = System.Threading.Interlocked.CompareExchange(ref propertyChanged, newvalue, cmpval);
                } while (originalValue != cmpval);
            }
        }

        public BitmapImage BackgroundImage
        {
            get
            {
                return backgroundImage;
            }
            set
            {
                // Assigning the same instance raises no notification.
                if (backgroundImage == value)
                {
                    return;
                }
                backgroundImage = value;
                OnPropertyChanged(nameof(BackgroundImage));
            }
        }

        private void UpdateBackgroundImage()
        {
            Bitmap displayBmp;

            // An exact 480 by 800 window gets the dedicated portrait logo; every other size is
            // decided by the aspect ratio of the screen bounds, not of the window.
            if (Width == 480f && Height == 800f)
            {
                displayBmp = AssemblyTree.PRIRORALogo_480x800;
            }
            else
            {
                double aspectRatio = screenSettings.Bounds.Width / (double)screenSettings.Bounds.Height;
                traceSource.TraceEvent(TraceEventType.Information, 0, $"MainWindow: Aspect ratio: {aspectRatio}");

                // Ratios within 0.1 of 16:9 (about 1.68 to 1.88) pick the HD logo. 1920x1080 gives
                // 1.78 and is HD; 1280x800 gives 1.6 and 1024x768 gives 1.33, and both are SD.
                if (Math.Abs(aspectRatio - 16.0 / 9.0) < 0.1)
                {
                    displayBmp = AssemblyTree.PRIRORALogo_HD1;
                }
                else
                {
                    displayBmp = AssemblyTree.PRIRORALogo_SD1;
                }
            }

            //convert bitmap to bitmapsource
            using (var bmpStream = new MemoryStream())
            {
                displayBmp.Save(bmpStream, ImageFormat.Bmp);
                // Save leaves the stream position at the end, so rewinding lets BitmapImage read
                // from the start.
                bmpStream.Position = 0;

                BitmapImage bitmapImage = new BitmapImage();

                bitmapImage.BeginInit();
                bitmapImage.StreamSource = bmpStream;
                // OnLoad decodes the whole stream during EndInit, so the image stays usable after
                // the using block disposes the stream.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                BackgroundImage = bitmapImage;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local, so a removal on another thread between the null
            // check and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler vhandler = this.propertyChanged;
            var arguments = new PropertyChangedEventArgs(propertyName);
            vhandler?.Invoke(this, arguments);
        }

        public Grid SplashLoadingBar
        {
            get
            {
                return splashLoadingBar;
            }
            set
            {
                if (splashLoadingBar == value)
                {
                    return;
                }
                splashLoadingBar = value;
                OnPropertyChanged(nameof(SplashLoadingBar));
            }
        }

        public void SearchQueue(int percentage)
        {
            // One segment per 14.5 units of width, scaled by DPI and truncated. A width of 800
            // gives 55 columns at scale 1 and 82 at scale 1.5.
            int columnCount = (int)(Width / 14.5 * dpiScaleX);

            // The first call builds the grid and later calls reuse it, so the width at the first
            // call fixes the column count.
            if (SplashLoadingBar == null)
            {
                var loadingProgressBar = new Grid();

                for (var i = 0; i < columnCount; i++)
                {
                    loadingProgressBar.ColumnDefinitions.Add(new ColumnDefinition());
                }
                loadingProgressBar.RowDefinitions.Add(new RowDefinition());

                // A single Border spanning every column draws the outline around all segments.
                var outline = new Border
                {
                    BorderThickness = new Thickness(1),
                    BorderBrush = Brushes.Silver
                };
                Grid.SetRow(outline, 0);
                Grid.SetColumn(outline, 0);
                Grid.SetColumnSpan(outline, columnCount);
                loadingProgressBar.Children.Add(outline);

                for (var i = 0; i < columnCount; i++)
                {
                    // Segment i is shown when i is below percentage/100 times the column count,
                    // truncated. 50% of 55 is 27.5, so segments 0 to 26 show; values above 100
                    // show all segments and 0 or below show none.
                    var rectangle = new Rectangle
                    {
                        Fill = Brushes.Silver,
                        Visibility = i < (int)((((percentage) - 0f) / (100f)) * columnCount) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden
                    };
                    Grid.SetColumn(rectangle, i);
                    Grid.SetRow(rectangle, 0);
                    // The first segment keeps a full left margin and only the last gets a right
                    // margin, so the end segments keep a gap from the outline.
                    if (i == 0)
                    {
                        rectangle.Margin = new Thickness(2, 2, 0/dpiScaleX, 2);
                    }
                    else if (i == columnCount-1)
                    {
                        rectangle.Margin = new Thickness(2 / dpiScaleX, 2, 2/dpiScaleX, 2);
                    }
                    else
                    {
                        rectangle.Margin = new Thickness(2 / dpiScaleX, 2, 0, 2);
                    }
                    loadingProgressBar.Children.Add(rectangle);
                }

                SplashLoadingBar = loadingProgressBar;
            }
            else
            {
                var loadingProgressBar = SplashLoadingBar;
                // Uses the stored column count rather than the one just computed, so the
                // percentage maps onto the segments that already exist.
                columnCount = loadingProgressBar.ColumnDefinitions.Count;

                for (var i = 0; i < columnCount; i++)
                {
                    // Picks the Rectangle in column i, skipping the outline Border, which also
                    // sits in column 0.
                    var rectangle = loadingProgressBar.Children.Cast<UIElement>().Where(e => Grid.GetRow(e) == 0 && Grid.GetColumn(e) == i).First(e => e is Rectangle) as Rectangle;
                    rectangle.Visibility = i < (int)((((percentage) - 0f) / (100f)) * columnCount) 
                                            ? System.Windows.Visibility.Visible
                                            : System.Windows.Visibility.Hidden;                    
                }

                // The same instance is assigned back, so the setter returns early and raises no
                // PropertyChanged; the segments were already changed in place.
                SplashLoadingBar = loadingProgressBar;
            }
        }

        /// <summary>
        /// Only forwards the percentage to SearchQueue.
        /// </summary>
        public void TestIcon(int percentage)
        {
            SearchQueue(percentage);
        }

        private void MainWindow_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Skips the background when no screen settings were given, since the aspect-ratio
            // branch reads their bounds.
            if (screenSettings != null)
            {
                UpdateBackgroundImage();
            }
        }   

        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {            
            PresentationSource presentationResource = PresentationSource.FromVisual(this);
            if (presentationResource?.CompositionTarget != null)
            {
                // M11 and M22 of TransformToDevice are the horizontal and vertical device-pixel
                // scales; without a composition target both stay 1.
                dpiScaleX = presentationResource.CompositionTarget.TransformToDevice.M11;
                dpiScaleY = presentationResource.CompositionTarget.TransformToDevice.M22;
            }   
            
            if (FindName("LoadingBarContainerGrid") is Grid grid)
            {            
                // Divides the heights of rows 1 and 2 by the vertical scale and truncates them,
                // e.g. 20 at scale 1.5 becomes 13. The grid needs at least three rows, or the
                // indexer throws.
                grid.RowDefinitions[1].Height = new GridLength((int)(grid.RowDefinitions[1].Height.Value / dpiScaleY));                
                grid.RowDefinitions[2].Height = new GridLength((int)(grid.RowDefinitions[2].Height.Value / dpiScaleY));
            }
        }

        public void SortAction(System.Drawing.Rectangle displayCoordinates)
        {
            // Each value is compared with the current double truncated to int, so a Left of 100.7
            // against 100 counts as unchanged and is not reassigned.
            if (displayCoordinates.Left != (int)Left)
            {
                Left = displayCoordinates.Left;
            }
            if (displayCoordinates.Top != (int)Top)
            {
                Top = displayCoordinates.Top;
            }
            if (displayCoordinates.Width != (int)Width)
            {
                Width = displayCoordinates.Width;
            }
            if (displayCoordinates.Height != (int)Height)
            {
                Height = displayCoordinates.Height;
            }

            // Logs the resulting values, whether or not any of them changed.
            traceSource.TraceEvent(TraceEventType.Information, 0, $"Updating window position to {Left},{Top}  {Width},{Height}");
        }    
    }
}
