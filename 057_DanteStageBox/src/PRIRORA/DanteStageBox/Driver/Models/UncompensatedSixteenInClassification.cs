using DanteFacade;

namespace PRIRORA.DanteStageBox.Driver.Models
{
    // Simple drivers for single static models like this one should always be sealed
    public sealed class UncompensatedSixteenInClassification : SixteenInClassification
    {
        public UncompensatedSixteenInClassification() : base("16 In Dante Stage Box") {}
        /// <summary>
        /// Every device of this model gets the same fixed default name.
        /// </summary>
        public override string DefaultName
        {
            get { return "PRIRORA-NetIO-SBi16"; }
        }
    }
}
