using System;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.GpiIO;

namespace KvmCardProxy
{
	/// <summary>
	/// Represents the output (GPO subscriber) of the dummy card.
	/// </summary>
	sealed class SymbolFactoryPaneEditor : OutputDriverBase
	{
		readonly SeverityTraceSource logger;


		/// <summary>
		/// Initializes a new instance of <see cref="SymbolFactoryPaneEditor"/>.
		/// </summary>
		/// <param name="emulatorBuffer"></param>
		public SymbolFactoryPaneEditor(SeverityTraceSource emulatorBuffer) :
			base(12)
		{
			// Stored for symmetry with the input block; no output is ever traced here.
			this.logger = emulatorBuffer;
		}


		/// <summary>
		/// Gets the index of this GPO block within the virtual card.
		/// </summary>
		public override int Index
		{
			get { return 1; }
		}

        /// <summary>
        /// Left empty because a virtual card has no hardware to drive, so GPO changes stop at this
        /// block.
        /// </summary>
        protected override void UpdateHardware()
        {
        }
    }
}
