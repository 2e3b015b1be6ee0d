/*
 * Abstract base for sound-card firmware updaters. It exposes the current firmware version and the
 * hardware variant, both readable by anyone but assignable only from derived classes.
 */
using PRIRORA.RalneRen.Platform;

namespace PRIRORA.AudioEngineLib
{
    public abstract class DspSoundCardFirmwareUpdater
    {
        public uint CurrentVersion
        {
            get
            {
                return this.currentVersion;
            }
            protected set
            {
                this.currentVersion = value;
            }
        }

        public PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration.DspSoundCardHardwareVariant HardwareVariant
        {
            get
            {
                return this.hardwareVariant;
            }
            protected set
            {
                this.hardwareVariant = value;
            }
        }

        /// <summary>
        /// Internal abstract members can only be overridden inside this assembly, so concrete
        /// subclasses can exist only here. Initialise receives the variant and the version, but
        /// this base does not store them itself.
        /// </summary>
        internal abstract void Initialise(PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration.DspSoundCardHardwareVariant hardwareVariant, uint currentVersion);

        internal abstract void Refresh();

        /// <summary>
        /// The protected constructor limits creation to derived classes.
        /// </summary>
        protected DspSoundCardFirmwareUpdater()
        {
        }

        private uint currentVersion;

        private PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration.DspSoundCardHardwareVariant hardwareVariant;
    }
}
