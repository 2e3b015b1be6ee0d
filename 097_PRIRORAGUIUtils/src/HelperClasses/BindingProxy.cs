/*
 * Keeps any object in a Data dependency property on a Freezable, so a binding can set it and other
 * code can read it back.
 */
using System.Windows;

namespace PRIRORA.GUIUtils.HelperClasses
{
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// Freezable makes its copies through this method, so copies stay BindingProxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data",
            typeof(object), typeof(BindingProxy), new UIPropertyMetadata());

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
    }
}
