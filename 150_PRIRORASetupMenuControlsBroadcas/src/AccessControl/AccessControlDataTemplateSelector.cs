/*
 * Chooses a WPF data template for each access-level table cell from its runtime cell type, looking
 * templates up as resources from the container.
 */
using PRIRORA.AccessControl.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.AccessControl
{
	public class AccessControlDataTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (container is FrameworkElement elem && item is AccessLevelTableCell)
			{
				if (item is AccessLevelTableBoolCell)
				{
					return elem.FindResource("BoolCellTemplate") as DataTemplate;
				}
				else if (item is AccessLevelTableButtonCell)
				{
					return elem.FindResource("ButtonCellTemplate") as DataTemplate;
				}
				else if(item is AccessLevelTableStringCell stringCell)
				{
					// String cells with an empty ColumnGuid fall through to the plain string
					// template.
					if(stringCell.ColumnGuid != System.Guid.Empty)
					{
						return elem.FindResource("BaseStringCellTemplate") as DataTemplate;
					}
				}

				// Also the fallback for other cell subtypes.
				return elem.FindResource("StringCellTemplate") as DataTemplate;
			}
			// Non-cell items get no template.
			return null;
		}
	}

}
