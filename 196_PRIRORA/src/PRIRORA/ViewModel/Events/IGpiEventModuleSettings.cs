/*
 * Defines GPI event settings with an inversion flag. The generic form adds an action whose type is
 * constrained to a value type, and sends new settings when that action changes.
 */
namespace PRIRORA.ViewModel.Events
{
    public interface IGpiEventModuleSettings
    {
        bool Inverted { get; }

        void SendNewSettingsFromOptions(bool newInverted);
    }

    public interface IGpiEventModuleSettings<TActionEnum> : IGpiEventModuleSettings where TActionEnum : struct
    {
        TActionEnum Action { get; }

        void SendNewSettingsFromNewAction(TActionEnum newAction);
    }
}
