using PRIRORA.GUIUtils;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;
using System;
using System.Windows;

namespace PRIRORA.GUIFramework.Assigner
{
    public class SlimAssignerButton : SlimButton
    {
        public SlimAssignerButton()
        {
        }

        public static readonly DependencyProperty AcvmDataContextProperty = DependencyProperty.Register("AcvmDataContext", typeof(LedSwitchAssignerControlViewModel), typeof(SlimAssignerButton), new UIPropertyMetadata(null, DataContextChanged));

        public LedSwitchAssignerControlViewModel AcvmDataContext
        {
            get
            {
                return (LedSwitchAssignerControlViewModel)GetValue(AcvmDataContextProperty);
            }
            set
            {
                SetValue(AcvmDataContextProperty, value);
            }
        }

        private static void DataContextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var button = dependencyObject as SlimAssignerButton;
            button?.OnDataContextChanged();
        }

        private LedSwitchAssignerControlViewModel _subscribedViewModel;

        /// <summary>
        /// Each assignment removes the handlers from the previous view model and adds them to
        /// the new one, so only the bound view model updates this button.
        /// </summary>
        protected virtual void OnDataContextChanged()
        {
            if (_subscribedViewModel != null)
            {
                _subscribedViewModel.MainColourChanged -= OnMainColourChanged;
                _subscribedViewModel.BoolLedStateChanged -= OnBoolLedStateChanged;
            }
            _subscribedViewModel = AcvmDataContext;
            if (_subscribedViewModel != null)
            {
                _subscribedViewModel.MainColourChanged += OnMainColourChanged;
                _subscribedViewModel.BoolLedStateChanged += OnBoolLedStateChanged;
            }
        }

        // The handlers read the view model they were attached to, so the colour and state
        // come from the currently bound view model.
        private void OnMainColourChanged(object sender, EventArgs args)
        {
            CheckedBackgroundBrush = LedColourToFillBrushConverter.ConvertToGradientFillBrush(_subscribedViewModel.MainColour);
        }

        private void OnBoolLedStateChanged(object sender, EventArgs args)
        {
            SetCheckState(_subscribedViewModel.BoolLedState);
        }

        /// <summary>
        /// Presses go to the bound view model; with none bound they are ignored.
        /// </summary>
        protected override void SendPress()
        {
            AcvmDataContext?.SendPress();
        }
    }
}
