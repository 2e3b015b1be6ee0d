namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// The converter parameters, by name, that let an automation state converter show some states
    /// as Off.
    /// </summary>
    public enum UiAutomationStateParametersEnum
    {
        ShowReadyAndSafeAsOff,
        ShowProtectAsOff,
    }
}
