using System;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.TalbeVik.OutputActionLib;

namespace PRIRORA.IOActionManagement
{
    /// <summary>
    /// This class extends the <see cref="AddinLoaderPaneEditor{TInputAction}"/> by using and implementing 
    /// the MidiInputActionEventArgs-Semantics for the <see cref="InputAction"/>.
    /// </summary>
    /// <inheritdoc />
    internal sealed class PackageProviderPaneEditor
        : AddinLoaderPaneEditor<MidiInputAction>
    {

        #region Constructor

        /// <summary>
        /// The private constructor and the lazy instance keep a single registry of MIDI input
        /// actions.
        /// </summary>
        private PackageProviderPaneEditor()
        {
        }

        private static readonly Lazy<PackageProviderPaneEditor> instance =
            new Lazy<PackageProviderPaneEditor>(() => new PackageProviderPaneEditor());

        public static PackageProviderPaneEditor UpdateProcess => instance.Value;

        #endregion
    }

}
