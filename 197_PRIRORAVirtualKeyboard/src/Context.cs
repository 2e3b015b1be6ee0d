/*
 * Declares attached properties that tag a target control for the keyboard: a context type (default
 * None), optional previous and next assigner function specifiers, an IHasPrevNext control and a
 * keyboard title. CommonKeyboard.JoinBitmap reads the specifiers when it attaches to a target.
 * Changing the title on a PriroraTextBox raises the bubbling KeyboardTitleChanged event, which
 * CommonKeyboard listens for to refresh its title.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.VirtualKeyboard
{
  public class Context : FrameworkElement
  {
    /// <summary>
    /// Defaults to None; JoinBitmap hides its prev/next buttons for anything other than PrevNext.
    /// </summary>
    public static readonly DependencyProperty BehaviourProperty =
      DependencyProperty.RegisterAttached("Behaviour", typeof(ContextType), typeof(Context), new PropertyMetadata(ContextType.None));

    /// <summary>
    /// A null default means no specifier, so the keyboard falls back to the window's own prev/next
    /// navigation.
    /// </summary>
    public static readonly DependencyProperty GoToPreviousFunctionSpecifierProperty =
      DependencyProperty.RegisterAttached("GoToPreviousFunctionSpecifier", typeof(AssignerFunctionSpecifier), typeof(Context), new PropertyMetadata(null));

    public static readonly DependencyProperty GoToNextFunctionSpecifierProperty =
      DependencyProperty.RegisterAttached("GoToNextFunctionSpecifier", typeof(AssignerFunctionSpecifier), typeof(Context), new PropertyMetadata(null));

    /// <summary>
    /// Holds the control implementing IHasPrevNext for an element; unset elements return null.
    /// </summary>
    public static readonly DependencyProperty ControlThatHasPrevNextProperty =
      DependencyProperty.RegisterAttached("ControlThatHasPrevNext", typeof(IHasPrevNext), typeof(Context), new PropertyMetadata(null));

    /// <summary>
    /// The change callback turns every title change into a KeyboardTitleChanged event.
    /// </summary>
    public static readonly DependencyProperty KeyboardTitleProperty =
      DependencyProperty.RegisterAttached("KeyboardTitle", typeof(string), typeof(Context), new PropertyMetadata(null, OnKeyboardTitleChanged));

    /// <summary>
    /// Bubbles, so handlers on the text box itself or on any ancestor receive it.
    /// </summary>
    public static readonly RoutedEvent KeyboardTitleChangedEvent =
      EventManager.RegisterRoutedEvent("KeyboardTitleChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Context));

    #region Behaviour support - create instead of controls
    public static void SetBehaviour(DependencyObject element, ContextType value)
    {
      element.SetValue(BehaviourProperty, value);
    }

    public static ContextType GetBehaviour(DependencyObject element)
    {
      return (ContextType)element.GetValue(BehaviourProperty);
    }

    public static void SetGoToPreviousFunctionSpecifier(DependencyObject element, AssignerFunctionSpecifier? value)
    {
      element.SetValue(GoToPreviousFunctionSpecifierProperty, value);
    }

    public static AssignerFunctionSpecifier? GetGoToPreviousFunctionSpecifier(DependencyObject element)
    {
      return (AssignerFunctionSpecifier?)element.GetValue(GoToPreviousFunctionSpecifierProperty);
    }

    public static void SetGoToNextFunctionSpecifier(DependencyObject element, AssignerFunctionSpecifier? value)
    {
      element.SetValue(GoToNextFunctionSpecifierProperty, value);
    }

    public static AssignerFunctionSpecifier? GetGoToNextFunctionSpecifier(DependencyObject element)
    {
      return (AssignerFunctionSpecifier?)element.GetValue(GoToNextFunctionSpecifierProperty);
    }

    public static void SetControlThatHasPrevNext(DependencyObject element, IHasPrevNext? value)
    {
      element.SetValue(ControlThatHasPrevNextProperty, value);
    }

    public static IHasPrevNext? GetControlThatHasPrevNext(DependencyObject element)
    {
      return (IHasPrevNext?)element.GetValue(ControlThatHasPrevNextProperty);
    }
    #endregion Behaviour support - create instead of controls

    /// <summary>
    /// Only a PriroraTextBox raises the event; on other elements a title change is stored without
    /// notice. The event bubbles from the text box, where JoinBitmap attached its handler.
    /// </summary>
    private static void OnKeyboardTitleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs d)
    {
      var eventToRaise = KeyboardTitleChangedEvent;
      if (eventToRaise != null)
      {
        // WPF calls this callback only when the value actually changes, so setting the same title
        // twice raises one event.
        var textBox = sender as PriroraTextBox;
        if (textBox != null)
        {
          textBox.RaiseEvent(new RoutedEventArgs(eventToRaise));
        }
      }
    }

    /// <summary>
    /// Setting null clears the title; CommonKeyboard then falls back to its default text.
    /// </summary>
    public static void SetKeyboardTitle(DependencyObject element, string? value)
    {
      element.SetValue(KeyboardTitleProperty, value);
    }

    /// <summary>
    /// Returns null when no title has been set on the element.
    /// </summary>
    public static string? GetKeyboardTitle(DependencyObject element)
    {
      return (string?)element.GetValue(KeyboardTitleProperty);
    }

    /// <summary>
    /// Occurs when the <see cref="PriroraTextBox"/> with this control attached has its
    /// keyboard title change. This could be due to a title being set in the prompt
    /// definition file (BU-68645) or a #hybrid prompt (BU-78922)
    /// </summary>
    public event RoutedEventHandler KeyboardTitleChanged
    {
      add { AddHandler(KeyboardTitleChangedEvent, value); }
      remove { RemoveHandler(KeyboardTitleChangedEvent, value); }
    }
  }
}
