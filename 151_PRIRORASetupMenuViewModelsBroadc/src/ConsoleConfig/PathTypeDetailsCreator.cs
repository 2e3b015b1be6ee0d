/*
 * Chooses the details view model for a path type: its own subclass for AFL and for
 * ControlRoomMonitorOutputs, and the base view model built with the given type for any other.
 */
using PRIRORA.ViewModel.ConsoleConfig;
using SL.SetupMenu.ViewModels.Broadcast.ConsoleConfig;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.ConsoleConfig
{
    public class PathTypeDetailsCreator : ICreatesPathTypeDetailsViewModel
    {
        public PathTypeDetailsViewModel CreatePathTypeDetailsViewModel(
            ConsoleConfigurationUtils.PathTypeName pathType)
        {
            switch (pathType)
            {
                case ConsoleConfigurationUtils.PathTypeName.AFL:
                    return new AflPathTypeDetailsViewModel();
                // Default runs only when no case matches, so the case written after it is still
                // reached.
                default:
                    return new PathTypeDetailsViewModel(pathType);
                case ConsoleConfigurationUtils.PathTypeName.ControlRoomMonitorOutputs:
                    return new ControlRoomMonitorPathTypeDetailsViewModel();

            }
        }
    }
}
