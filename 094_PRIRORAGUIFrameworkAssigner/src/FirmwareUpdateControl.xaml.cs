/*
 * Code-behind for a firmware update view whose data context is expected to be an UpdateViewModel.
 * Four style dependency properties let a parent restyle its data grid, buttons, hold buttons and
 * text blocks. When a hold is released on a button inside a grid row, that row's index is passed
 * to the view model's DoUpdate. Touch down, up and leave on those hold buttons are re-raised as
 * the matching mouse events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.UIFramework.Assigner.Versioning;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class FirmwareUpdateControl
    {
        #region DependencyProperties
        
        /// <summary>
        /// Each default is one Style object created when the property is registered, so every
        /// instance that has not set its own value shares it. That default is an empty style of the
        /// given target type, with no setters.
        /// </summary>
        public static readonly DependencyProperty DataGridStyleProperty = DependencyProperty.Register(nameof(DataGridStyle), typeof(Style), typeof(FirmwareUpdateControl), new PropertyMetadata(new Style(typeof(DataGrid))));

        public Style DataGridStyle
        {
            get { return (Style) GetValue(DataGridStyleProperty); }
            set { SetValue(DataGridStyleProperty, value); }
        }
        
        public static readonly DependencyProperty ButtonStyleProperty = DependencyProperty.Register("ButtonStyle", typeof(Style), typeof(FirmwareUpdateControl), new PropertyMetadata(new Style(typeof(PriroraButton))));

        public Style ButtonStyle
        {
            get { return (Style) GetValue(ButtonStyleProperty); }
            set { SetValue(ButtonStyleProperty, value); }
        }

        public static readonly DependencyProperty HoldButtonStyleProperty = DependencyProperty.Register("HoldButtonStyle", typeof(Style), typeof(FirmwareUpdateControl), new PropertyMetadata(new Style(typeof(HoldButton))));

        public Style HoldButtonStyle
        {
            get { return (Style) GetValue(HoldButtonStyleProperty); }
            set { SetValue(HoldButtonStyleProperty, value); }
        }

        public static readonly DependencyProperty ContentTextBlockStyleProperty = DependencyProperty.Register("ContentTextBlockStyle", typeof(Style), typeof(FirmwareUpdateControl), new PropertyMetadata(new Style(typeof(TextBlock))));

        public Style ContentTextBlockStyle
        {
            get { return (Style) GetValue(ContentTextBlockStyleProperty); }
            set { SetValue(ContentTextBlockStyleProperty, value); }
        }

        #endregion //DependencyProperties

        /// <summary>
        /// Null when the data context is missing or is not an UpdateViewModel.
        /// </summary>
        public UpdateViewModel ViewModel => DataContext as UpdateViewModel;

        public FirmwareUpdateControl()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (DataContext == null)
            {
                return;
            }

            var vm = ViewModel;
        }


        private void UpdateButton_HoldReleased(object sender, RoutedEventArgs e)
        {
            // Walks up from the pressed button to its row, so one handler serves every row. The
            // row index decides what is updated: with rows A, B, C, a hold released on B calls
            // DoUpdate(1). If the sender is not inside a grid row, nothing happens.
            var row = DataGridRow.GetRowContainingElement(sender as FrameworkElement);
            if (row != null)
                ViewModel.DoUpdate(row.GetIndex());
        }

        /// <summary>
        /// in multi-touch h/w, the touch screen generates Mouse and Touch events. Hold Button only handles Mouse events, 
        /// so we just re-generate them on OnTouch[Action] events.
        /// To avoid hw getting doubled ([Touch][Mouse] pairs), we have to set handled=true in OnTouch[Action] handlers
        /// </summary>
        private void UpdateButton_OnTouchDown(object sender, TouchEventArgs e)
        {
            var button = sender as HoldButton;
            if (button != null)
            {
                e.Handled = true;
                // The synthesized press is raised on the button itself. It uses the primary mouse
                // device, the current tick count as its timestamp, and this control as its source.
                button.RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left) { RoutedEvent = MouseLeftButtonDownEvent, Source = this });
            }
        }

        private void UpdateButton_OnTouchUp(object sender, TouchEventArgs e)
        {
            var button = sender as HoldButton;
            if (button != null)
            {
                e.Handled = true;
                // Ends the press started in OnTouchDown with a matching left-button up, so the
                // hold button sees a complete press and release.
                button.RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left) { RoutedEvent = MouseLeftButtonUpEvent, Source = this });
            }
        }


        private void UpdateButton_OnTouchLeave(object sender, TouchEventArgs e)
        {
            var button = sender as HoldButton;
            if (button != null)
            {
                e.Handled = true;
                // A finger sliding off the button is reported as the mouse leaving, giving the
                // button the same leave notice a mouse pointer would.
                button.RaiseEvent(new MouseEventArgs(Mouse.PrimaryDevice, Environment.TickCount) { RoutedEvent = MouseLeaveEvent, Source = this });
            }
        }
    }
}
