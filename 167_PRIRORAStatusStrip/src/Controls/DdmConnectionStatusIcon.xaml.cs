/*
 * Code-behind for a user control; its constructor only loads the XAML-defined content and adds no
 * behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.Severity;
using PRIRORA.StatusStrip.Data;
using PRIRORA.Utils;

namespace PRIRORA.StatusStrip.Controls
{
	/// <summary>
	/// Interaction logic for DdmConnectionStatusIcon.xaml
	/// </summary>
	public partial class DdmConnectionStatusIcon : UserControl
	{
		public DdmConnectionStatusIcon()
		{
			InitializeComponent();
		}
	}
}
