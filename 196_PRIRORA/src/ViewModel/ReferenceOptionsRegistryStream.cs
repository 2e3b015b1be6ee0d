using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIConfig;

using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UtilsLib;

namespace ViewModel
{
	/// <summary>
	/// Provides the MIDI event reset menu item.
	/// </summary>
	internal class ReferenceOptionsRegistryStream : DriveLayoutRegistryStream
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ReferenceOptionsRegistryStream"/> class.
		/// </summary>
		public ReferenceOptionsRegistryStream() 
		{

		}

		/// <summary>
		/// Creates the MIDI Event Reset menu item.
		/// </summary>
		public MenuListNode RegisterForm()
		{
			// Returns a new node on every call, so callers do not share an instance.
			return new FunctionMenuListNode( new SoftKeyFunctionMenuItem("MIDI Event Reset", "MidiReset", AssignerRegularity.TrueDynamicSwitch, 0, 0, AssignerFunctionLocation.EncoderContextMenu, false) );
		}
	}
}
