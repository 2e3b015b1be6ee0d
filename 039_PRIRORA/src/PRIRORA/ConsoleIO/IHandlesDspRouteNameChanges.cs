/*
 * Receives, as one array, the addresses of DSP routes whose names changed.
 */
namespace PRIRORA.ConsoleIO {
    public interface IHandlesDspRouteNameChanges {
        void HandleDspRouteNameChanges(PRIRORA.IONet.Address[] renamedDspRoute);
    }
}
