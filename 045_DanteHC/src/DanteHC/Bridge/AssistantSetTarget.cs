/*
 * Names which of two assistant-set targets an entry applies to.
 */
namespace DanteHC.Bridge
{
    enum AssistantSetTarget
    {
        Primary,
        Secondary
    }
}
