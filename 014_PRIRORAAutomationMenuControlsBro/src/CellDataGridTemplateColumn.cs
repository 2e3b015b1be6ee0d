using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PRIRORA.AutomationMenu.Controls.Broadcast
{
    /// <summary>
    /// The template column that FadeTimersView and StoreRecallFilterView generate for each column of their DataTable:
    /// its cell and editing templates show the value of that column in the row, not the row. The column's header is the
    /// table column's name, so a cell's content (and its DataContext) is the row's value under the header: a filter
    /// cell's data, or a text such as a row's type ("Edit" for the edit row).
    /// </summary>
    public class CellDataGridTemplateColumn : DataGridTemplateColumn
    {
        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            return BindToCellValue(base.GenerateElement(cell, dataItem), dataItem);
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return BindToCellValue(base.GenerateEditingElement(cell, dataItem), dataItem);
        }

        /// <summary>
        /// A binding on DataContext reads from the parent's DataContext (the row), so the element follows the row's
        /// value under the header as it changes. The new-item placeholder row has no such value and keeps the row.
        /// </summary>
        private FrameworkElement BindToCellValue(FrameworkElement element, object dataItem)
        {
            PropertyDescriptor column = element != null && dataItem != null
                ? TypeDescriptor.GetProperties(dataItem).Find(Header as string, false)
                : null;
            if (column != null)
            {
                element.SetBinding(FrameworkElement.DataContextProperty, new Binding { Path = new PropertyPath("(0)", column) });
            }

            return element;
        }
    }
}
