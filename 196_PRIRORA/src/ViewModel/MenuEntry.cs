namespace ViewModel
{
    /// <summary>
    /// A menu entry's caption and the function it drives, for the menu builders' fixed lists
    /// (EventConsoleFunctionsMenuBuilder).
    /// </summary>
    internal sealed class MenuEntry<TDisplayName, TFnName>
    {
        public MenuEntry(TDisplayName displayName, TFnName fnName)
        {
            DisplayName = displayName;
            FnName = fnName;
        }

        public TDisplayName DisplayName { get; }

        public TFnName FnName { get; }
    }
}
