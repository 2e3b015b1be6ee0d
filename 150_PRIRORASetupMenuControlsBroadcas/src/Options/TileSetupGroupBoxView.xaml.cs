/*
 * Code-behind for a group box view whose only work is loading its XAML layout in the constructor.
 */
#region Using Directives

using System.Windows.Controls;

#endregion
#nullable enable

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
  /// <summary>
  /// Interaction logic for TileSetupGroupBoxView.xaml
  /// </summary>
  public partial class TileSetupGroupBoxView : GroupBox
  {
    #region Constructors

    public TileSetupGroupBoxView()
    {
      InitializeComponent();
    }

    #endregion
  }
}
