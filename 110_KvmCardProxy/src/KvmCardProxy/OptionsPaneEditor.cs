using System;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.GpiIO;

namespace KvmCardProxy
{
	/// <summary>
	/// Represents the input (GPI consumer) of the dummy card.
	/// </summary>
	sealed class OptionsPaneEditor : InputDriverBase
	{
		readonly SeverityTraceSource logger;


		/// <summary>
		/// Initializes a new instance of <see cref="OptionsPaneEditor"/>.
		/// </summary>
		/// <param name="emulatorBuffer"></param>
		public OptionsPaneEditor(SeverityTraceSource emulatorBuffer) :
			base(12)
		{
			// The trace source is only stored; nothing in this class writes to it yet.
			this.logger = emulatorBuffer;
		}


		/// <summary>
		/// Gets the index of this GPI block within the virtual card.
		/// </summary>
		public override int Index
		{
			// Always block 1, since each virtual card exposes a single GPI block of 12 inputs.
			get { return 1; }
		}
	}
}
