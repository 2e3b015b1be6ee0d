/*
 * Holds the selected favourite view name as text, exposed as "SelectedSSFavoriteView" with legend
 * "SSFV", kept in showfile storage, and not grouped.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

public class SelectedSSFavouriteViewFunction : TextGenericFunction
{
    public SelectedSSFavouriteViewFunction(string initVal, AssignerRegularity regularity, int regular, int index) 
        : base(new TextValueEventArgs(initVal), false)
    {
        SetFunctions(
            new TextGenericAssignerFunction("SelectedSSFavoriteView", regularity, regular, index, new [] { "SSFV" }, this),
            new ShowfileStorageGenericStorage(this),
            new NoGenericGrouping(this));
    }

    /// <summary>
    /// Nothing is driven; the value acts only through the assigner.
    /// </summary>
    protected override void UpdateHardware()
    {

    }
}
