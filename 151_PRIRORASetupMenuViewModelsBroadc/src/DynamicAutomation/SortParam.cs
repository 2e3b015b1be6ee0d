/*
 * Sort criteria whose Description attributes hold the display text, so Alphanumeric is shown as
 * "Name".
 */
using System.ComponentModel;
namespace PRIRORA.SetupMenu.ViewModels.Broadcast.DynamicAutomation
{
    public enum SortParam
    {
        [Description("ID")]
        Id,
        [Description("Name")]
        Alphanumeric,
        [Description("Time/Date")]
        Time,
    }
}
