namespace PRIRORA.UIFramework
{
    /// <summary>
    /// Hands a view model on as it is being added to its parent (a data root's <c>AddChildren</c> list, 022's channel
    /// view root), giving it back and, through <paramref name="shown"/>, to a local of the caller.
    /// </summary>
    public static class ViewModelShowExtensions
    {
        public static T Show<T>(this T viewModel, out T shown) where T : ViewModel
        {
            shown = viewModel;
            return viewModel;
        }
    }
}
