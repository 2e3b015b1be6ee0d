/*
 * Base window for the modal dialogs. When the option is on, it creates a VanishMouseOnIdle helper
 * on load and disposes it on unload.
 */
using System.Windows;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.ModalDialog
{
  public class DialogWindow : Window
  {
    private VanishMouseOnIdle m_rootManager;

    protected DialogWindow()
    {
      Loaded += OnLoaded;
      Unloaded += OnUnloaded;
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
      // Null-conditional because the helper exists only when the option was on at load time.
      m_rootManager?.Dispose();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      if (Options.Options.UsesMouseVanishOnIdle)
      {
        m_rootManager = new VanishMouseOnIdle(this);
      }
    }
  }
}
