using PRIRORA.CmdInterp;

namespace PRIRORA.DanteStageBox.Driver.Diagnostics
{
    /// <summary>
    /// A stage box command that adds itself to the stage box command level (StageBoxCommandLevel
    /// imports every exported one).
    /// </summary>
    public interface ICommand
    {
        void AddToLevel(CmdLevel level);
    }
}
