/*
 * Declares a content control that carries a Fader and a style for a zero text element as
 * dependency properties, leaving layout and drawing to its template. Neither property has a change
 * callback, so their values reach the view only through bindings or the template.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Tells design tools which type a style set on ZeroTextElementStyle is meant to target.
    /// </summary>
    [StyleTypedProperty(StyleTargetType = typeof(FaderLabelsView), Property = "ZeroTextElementStyle")]
    public class FaderLabelsView : ContentControl
    {
        #region DependencyProperties

        public static readonly DependencyProperty FaderProperty = DependencyProperty.Register("Fader", typeof(Fader), typeof(FaderLabelsView), new PropertyMetadata(null));

        public Fader Fader
        {
            get { return (Fader) GetValue(FaderProperty); }
            set { SetValue(FaderProperty, value); }
        }

        public static readonly DependencyProperty ZeroTextElementStyleProperty = DependencyProperty.Register("ZeroTextElementStyle", typeof(Style), typeof(FaderLabelsView), new PropertyMetadata(null));

        public Style ZeroTextElementStyle
        {
            get { return (Style) GetValue(ZeroTextElementStyleProperty); }
            set { SetValue(ZeroTextElementStyleProperty, value); }
        }

        #endregion //DependencyProperties
    }
}
