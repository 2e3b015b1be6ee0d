/*
 * User control whose code-behind only calls InitializeComponent to build the layout declared in
 * its XAML.
 */
using System.Windows.Controls;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
  /// <summary>
  /// Interaction logic for InputReassignMatrixPresets.xaml.
  /// </summary>
  public partial class InputReassignMatrixPresets : UserControl
  {
    public InputReassignMatrixPresets()
    {
      InitializeComponent();
    }
  }
}
