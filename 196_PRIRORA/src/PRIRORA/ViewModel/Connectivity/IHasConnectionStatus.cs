/*
 * Gives an object a client connection status that can be read and replaced.
 */
namespace PRIRORA.ViewModel.Connectivity
{
    public interface IHasConnectionStatus
    {
        ClientConnectionStatusViewModel CurrentConnectionStatus { get; set; }
    }
}
