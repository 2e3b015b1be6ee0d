/*
 * Two content formats for a page button: Page or Item.
 */
namespace PRIRORA.OverviewScreen.Shared.Data
{
    public enum PageButtonContentFormat
    {
        Page,
        Item
    }
}
