/*
 * Defines the attached property Context, which ties a TriggerContext to a FrameworkElement by
 * setting the context's Target when it is attached. Static helpers forward ToggleDisplayState and
 * EndDisplay to whatever context an element carries, and return false without acting when none is
 * attached.
 */
using System;
using System.Windows;

namespace PRIRORA.GUIUtils
{
    public static class Presentation
    {
        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.RegisterAttached("Context", typeof(TriggerContext), typeof(Presentation),
                new PropertyMetadata(default(TriggerContext), OnContextChanged));

        public static void SetContext(DependencyObject element, TriggerContext value)
        {
            element.SetValue(ContextProperty, value);
        }

        public static TriggerContext GetContext(DependencyObject element)
        {
            return (TriggerContext)element.GetValue(ContextProperty);
        }

        private static void OnContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var context = GetContext(d);
            if (context == null)
            {
                return;
            }

            // Attaching a context to an element that is not a FrameworkElement first clears the
            // property. That re-enters this callback with null, which returns early, and the
            // method then throws.
            var element = d as FrameworkElement;
            if (element == null)
            {
                SetContext(d, null);
                throw new InvalidOperationException("Can only apply presenter to " + typeof(FrameworkElement));
            }

            context.Target = element;
        }

        public static bool ToggleDisplayState(DependencyObject element, FrameworkElement invoker = null)
        {
            var context = GetContext(element);
            if (context == null)
            {
                return false;
            }

            // The optional invoker is passed through unchanged, including when it is null.
            context.ToggleDisplayState(invoker);
            return true;
        }

        public static bool EndDisplay(DependencyObject element)
        {
            var context = GetContext(element);
            if (context == null)
            {
                return false;
            }

            context.EndDisplay();
            return true;
        }
    }
}
