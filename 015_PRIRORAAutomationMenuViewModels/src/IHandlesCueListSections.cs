/*
 * Exposes each section of a cue list by role through the shared selectable and bypassable section
 * contract; input and output actions also expose an array of sub-sections beside their main
 * section.
 */
namespace PRIRORA.AutomationMenu.ViewModels
{
    public interface IHandlesCueListSections
    {
        ICueListSection SkipSection { get; }
        ICueListSection GoSection { get; }
        ICueListSection TriggerTimeSection { get; }
        ICueListSection InputActionsSection { get; }
        ICueListSection[] InputActionsSubSections { get; }
        ICueListSection FadeSection { get; }
        ICueListSection SceneIdSection { get; }
        ICueListSection SceneNameSection { get; }
        ICueListSection OutputActionsSection { get; }
        ICueListSection[] OutputActionsSubSections { get; }
        ICueListSection TransitionSection { get; }
        ICueListSection GroupSection { get; }
        ICueListSection EditSection { get; }
    }
}
