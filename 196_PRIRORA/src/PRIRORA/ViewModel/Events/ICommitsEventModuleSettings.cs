/*
 * Commits a complete set of event module settings given as event args.
 */
using PRIRORA.NetworkTypes.Events;

namespace PRIRORA.ViewModel.Events
{
    public interface ICommitsEventModuleSettings
    {
        void CommitEventModuleSettings(EventModuleSettingsValueEventArgs settingsArgs);
    }
}
