/*
 * Exposes a recorder's name and requests changes to its rehearse mode and number.
 */
namespace PRIRORA.ViewModel.IO
{
    public interface IHostsRecorder
    {
        NameViewModel Name { get; }

        void RequestSetRehearseModeState(bool state);
        void RequestSetRecorderNumber(int number);
    }
}
