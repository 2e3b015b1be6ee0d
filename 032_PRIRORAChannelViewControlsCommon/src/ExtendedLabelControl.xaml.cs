/*
 * Switches between two text views and enables a button from the state of an ExtendedLabelViewModel
 * data context. The control subscribes to value and input-validity events on the model's
 * LabelValue1 and LabelValue2. It shows m_TextOnView when LabelValue1 has display text and
 * m_TextOffView otherwise, and it enables m_Button only when the validity of whichever value
 * governs the shown text is Ok. Subscriptions follow the data context and load state: they move to
 * a new model on DataContextChanged, are added on Loaded and are dropped on Unloaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel;

namespace PRIRORA.ChannelView.Controls.Common
{
    public partial class ExtendedLabelControl : UserControl
    {
        /// <summary>
        /// The model whose events are currently subscribed, or null when none are. Unregister
        /// detaches from this model, so it must be the one Register attached to.
        /// </summary>
        ExtendedLabelViewModel m_LabelViewModel;

        public ExtendedLabelControl()
        {
            this.InitializeComponent();

            this.DataContextChanged += this.OnDataContextChanged;

            this.Loaded += this.OnLoaded;
            this.Unloaded += this.OnUnloaded;
        }

        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Detaching first moves the handlers from the old model to the new one, so the old
            // model's events no longer reach this control.
            this.UnregisterVisibilityHandlers();
            this.RegisterVisibilityHandlers();
        }

        void RegisterVisibilityHandlers()
        {
            ExtendedLabelViewModel labelViewModel = this.DataContext as ExtendedLabelViewModel;
            // The null check on the field stops Loaded, arriving after a data context change, from
            // subscribing a second time.
            if (labelViewModel != null && this.m_LabelViewModel == null)
            {
                labelViewModel.LabelValue1.ValueChanged += this.UpdateTextVisibility;
                labelViewModel.LabelValue2.ValueChanged += this.UpdateTextVisibility;
                labelViewModel.LabelValue1.LabelledFunctionInputValidityChanged += this.LabelledFunctionInputValidityChangedHandler;
                labelViewModel.LabelValue2.LabelledFunctionInputValidityChanged += this.LabelledFunctionInputValidityChangedHandler;
                this.m_LabelViewModel = labelViewModel;
            }
        }

        void UnregisterVisibilityHandlers()
        {
            if (this.m_LabelViewModel != null)
            {
                this.m_LabelViewModel.LabelValue1.ValueChanged -= this.UpdateTextVisibility;
                this.m_LabelViewModel.LabelValue2.ValueChanged -= this.UpdateTextVisibility;
                this.m_LabelViewModel.LabelValue1.LabelledFunctionInputValidityChanged -= this.LabelledFunctionInputValidityChangedHandler;
                this.m_LabelViewModel.LabelValue2.LabelledFunctionInputValidityChanged -= this.LabelledFunctionInputValidityChangedHandler;
                this.m_LabelViewModel = null;
            }
        }

        void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            this.RegisterVisibilityHandlers();
        }

        void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            this.UnregisterVisibilityHandlers();
        }

        void UpdateTextVisibility(object o, EventArgs e)
        {
            bool textOn = this.TextOn();
            this.m_TextOnView.Visibility = TextVisible(textOn);
            this.m_TextOffView.Visibility = TextVisible(!textOn);
            this.UpdateIsEnabled(textOn);
        }

        void LabelledFunctionInputValidityChangedHandler(object sender, EventArgs args)
        {
            this.UpdateIsEnabled(this.TextOn());
        }

        void UpdateIsEnabled(bool textOn)
        {
            ExtendedLabelViewModel labelViewModel = this.DataContext as ExtendedLabelViewModel;
            if (labelViewModel != null)
            {
                // When text is on, LabelValue1's validity governs the button, otherwise
                // LabelValue2's does; any validity other than Ok disables it.
                InputValidity inputValidity = (textOn ? labelViewModel.LabelValue1 : labelViewModel.LabelValue2).LabelledFunctionInputValidity;
                this.m_Button.IsEnabled = inputValidity == InputValidity.Ok;
            }
        }

        bool TextOn()
        {
            ExtendedLabelViewModel labelViewModel = this.DataContext as ExtendedLabelViewModel;
            if (labelViewModel != null)
            {
                return labelViewModel.LabelValue1.LabelDisplayText.Length > 0;
            }
            // A data context of another type is reported through PriroraAssert.Fail with both type
            // names and then treated as text off.
            PriroraAssert.Fail(string.Format("DataContext should be of type {0} but is of type {1}", typeof(ExtendedLabelViewModel), this.DataContext.GetType()));
            return false;
        }

        static Visibility TextVisible(bool visible)
        {
            // Hidden rather than Collapsed, so the inactive view still takes up its layout space.
            return visible ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
