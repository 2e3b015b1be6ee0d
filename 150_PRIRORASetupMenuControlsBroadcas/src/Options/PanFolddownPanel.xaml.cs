using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
	/// <summary>
	/// Interaction logic for PanFolddownPanel.xaml
	/// </summary>
	public partial class PanFolddownPanel : UserControl
	{
		/// <summary>
		/// The fold-down type display name property
		/// </summary>
		public static readonly DependencyProperty FolddownTypeDisplayNameProperty =
			DependencyProperty.Register(
				nameof(FolddownTypeDisplayName),
				typeof(string),
				typeof(PanFolddownPanel),
				new UIPropertyMetadata(string.Empty));

		/// <summary>
		/// Initializes a new instance of the <see cref="PanFolddownPanel"/> class.
		/// </summary>
		public PanFolddownPanel()
		{
			// The fold-down type name starts as an empty string, never null, until a value is set.
			InitializeComponent();
		}

		/// <summary>
		/// Gets or sets the name of the fold-down type display.
		/// </summary>
		/// <value>The name of the fold-down type display.</value>
		public string FolddownTypeDisplayName {
			get {
				// Holds only the text to display; changing it does not alter the fold-down setting
				// itself.
				return (string)GetValue(FolddownTypeDisplayNameProperty);
			}
			set {
				SetValue(FolddownTypeDisplayNameProperty, value);
			}
		}
	}
}
