namespace ViewModel
{
    /// <summary>
    /// A menu entry's caption and the whole address of the function it drives (name, regularity,
    /// regular, location), for the menu builders' fixed lists (TemplateAttributeAssistantService).
    /// </summary>
    internal sealed class SolutionTypeAssistantService<TDisplayName, TFnName, TRegularity, TRegular, TFunctionLocation>
    {
        public SolutionTypeAssistantService(TDisplayName displayName, TFnName fnName, TRegularity regularity, TRegular regular, TFunctionLocation functionLocation)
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
