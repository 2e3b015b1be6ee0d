using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement
{
	/// <summary>
	/// The "Tile Information" function: the device manager sends the list of its tiles to it
	/// (PriroraDeviceManager.SendTileInfoToFunction), and the controls that clients assign to it
	/// by name (ControlSurfaceInfo's TileInfo, GraphicsAssignerLib's LayerManager) receive that
	/// list. It takes no input.
	/// </summary>
	internal sealed class TileInformationFunction : AssignerFunction
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		internal TileInformationFunction(string name, AssignerRegularity regularity, int regular, int index)
			: base(name, regularity, regular, index, DisplayAs.InformationList, null, InputValidity.Invalid, OutputValidity.Valid, DisplayUnits.None, LedColourType.Off, true)
		{
		}

		protected override void Input(ValueEventArgs e)
		{
		}
	}
}
