namespace ViewModel
{
    /// <summary>
    /// A menu entry's caption and the whole address of the function it drives (name, regularity,
    /// regular, location), for the menu builders' fixed lists (EventConsoleFunctionsMenuBuilder).
    /// </summary>
    internal sealed class AddressedMenuEntry<TDisplayName, TFnName, TRegularity, TRegular, TFunctionLocation>
    {
        public AddressedMenuEntry(TDisplayName displayName, TFnName fnName, TRegularity regularity, TRegular regular, TFunctionLocation functionLocation)
        {
            DisplayName = displayName;
            FnName = fnName;
            Regularity = regularity;
            Regular = regular;
            FunctionLocation = functionLocation;
        }

        public TDisplayName DisplayName { get; }

        public TFnName FnName { get; }

        public TRegularity Regularity { get; }

        public TRegular Regular { get; }

        public TFunctionLocation FunctionLocation { get; }
    }
}
