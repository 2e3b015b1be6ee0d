using PRIRORA.GUIUtils;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;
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

        /// <summary>
        /// Every assignment adds another pair of handlers and none are removed, so an old view
        /// model keeps updating this button after it has been replaced.
        /// </summary>
        protected virtual void OnDataContextChanged()
        {
            if (AcvmDataContext != null)
            {
                AcvmDataContext.MainColourChanged += (sender, args) =>
                {
                    // The closures read AcvmDataContext when the event fires, not the instance
                    // that raised it, so after a swap the colour and state come from the current
                    // view model.
                    CheckedBackgroundBrush = LedColourToFillBrushConverter.ConvertToGradientFillBrush(AcvmDataContext.MainColour);
                };
                AcvmDataContext.BoolLedStateChanged += (sender, args) =>
                {
                    SetCheckState(AcvmDataContext.BoolLedState);
                };
            }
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
