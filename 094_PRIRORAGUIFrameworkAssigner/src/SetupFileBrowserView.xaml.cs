/*
 * User control whose code-behind exposes one bindable Style, FileListStyle, and otherwise only
 * builds its XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace PRIRORA.GUIFramework.Assigner {
  /// <summary>
  /// Interaction logic for SetupFileBrowserView.xaml.
  /// </summary>
  public partial class SetupFileBrowserView : UserControl {
    public Style FileListStyle {
      get {
        return (Style)GetValue(FileListStyleProperty);
      }

      set {
        SetValue(FileListStyleProperty, value);
      }
    }

    /// <summary>
    /// Registered with null metadata, so FileListStyle defaults to null and has no change callback.
    /// </summary>
    public static readonly DependencyProperty FileListStyleProperty = DependencyProperty.Register("FileListStyle", typeof(Style), typeof(SetupFileBrowserView), null);

    public SetupFileBrowserView() {
      InitializeComponent();
    }
  }
}
