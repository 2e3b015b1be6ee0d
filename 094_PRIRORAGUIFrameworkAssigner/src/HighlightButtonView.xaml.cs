/*
 * Extends ButtonView with two bool dependency properties for highlighting: IsHighlighted, false by
 * default, and AllowHighlight, true by default. Neither has a callback, so any visible effect
 * comes from the styles or template that read them.
 */
using System.Windows;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    public class HighlightButtonView : ButtonView
    {
        #region DependencyProperties

        public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(HighlightButtonView), new UIPropertyMetadata(false));

        public bool IsHighlighted
        {
            get { return (bool) GetValue(IsHighlightedProperty); }
            set { SetValue(IsHighlightedProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so highlighting is allowed unless a caller switches it off.
        /// </summary>
        public static readonly DependencyProperty AllowHighlightProperty = DependencyProperty.Register("AllowHighlight", typeof (bool), typeof (HighlightButtonView), new UIPropertyMetadata(true));

        public bool AllowHighlight
        {
            get { return (bool)GetValue(AllowHighlightProperty); }
            set { SetValue(AllowHighlightProperty, value); }
        }


        #endregion //DependencyProperties
    }
}
