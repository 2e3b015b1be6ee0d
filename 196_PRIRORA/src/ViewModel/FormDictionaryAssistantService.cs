namespace ViewModel
{
    /// <summary>
    /// A menu entry's caption and the function it drives, for the menu builders' fixed lists
    /// (TemplateAttributeAssistantService).
    /// </summary>
    internal sealed class FormDictionaryAssistantService<TDisplayName, TFnName>
    {
        public FormDictionaryAssistantService(TDisplayName displayName, TFnName fnName)
        {
            DisplayName = displayName;
            FnName = fnName;
        }

        public TDisplayName DisplayName { get; }

        public TFnName FnName { get; }
    }
}
