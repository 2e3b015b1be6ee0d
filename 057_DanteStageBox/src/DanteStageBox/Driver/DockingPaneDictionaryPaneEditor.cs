/*
 * Abstract input channel that is also transmitted; its constructor forwards false as the third
 * argument, and its ownership domain is fixed.
 */
using PRIRORA.DraneNo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IONet.Domains;

namespace DanteStageBox.Driver
{
    abstract partial class DockingPaneDictionaryPaneEditor :
        PRIRORA.DraneNo.IODevice.AudioInputChannel,
        PRIRORA.DraneNo.IODevice.ITransmittedChannel
    {
        /// Construct.
        protected DockingPaneDictionaryPaneEditor( Slot domain, int path ) : this( domain, path, false ) { }

        /// <summary>
        /// Sealed, so subclasses cannot change this domain.
        /// </summary>
        public sealed override DomainId? OwnershipDomainId => DomainId.SV_AUDIO_IN;
    }
}
