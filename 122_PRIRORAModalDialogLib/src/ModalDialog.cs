/*
 * Process-wide singleton holding the current dialog manager. Setting a manager through AddManager
 * also registers the diagnostic console commands for it.
 */
using PRIRORA.UtilsLib;

namespace PRIRORA.ModalDialogLib
{
    public class ModalDialog : Singleton<ModalDialog>
    {
        private ModalDialogManager _dialogManager;

        public ModalDialogManager DialogManager => _dialogManager;

        public void InitStandAloneClient(IModalDialogDisplay dialogDisplay)
        {
            AddManager(new StandAloneModalDialogManager(new[] {dialogDisplay}));
        }

        public void AddManager(ModalDialogManager manager)
        {
            _dialogManager = manager;
            // The constructor registers the commands as a side effect, so the instance itself is
            // not kept.
            new ModalDialogManagerDiags(_dialogManager);
        }
    }
}
