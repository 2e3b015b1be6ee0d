/*
 * Configures the tile quick scroll selector with a fixed table of fourteen assigner states, each
 * paired with the name of its select function.
 */
#region Using Directives

using PRIRORA.FrontPanel.Shared.TileManagement;
using PRIRORA.NetworkTypes;

#endregion


namespace PRIRORA.Frontpanel.Broadcast
{
	/// <summary>
	/// Adds no behaviour of its own; everything it does comes from the base class given this table.
	/// </summary>
	public class TileQuickControlScrollSelector : TileQuickScrollSelector
	{
		/// <summary>
		/// Five path states (master, track bus, stem, mix minus and aux) also give a selected-state
		/// function name and their own regularity. The input, fader, processing and path events
		/// entries give only the select name.
		/// </summary>
		public TileQuickControlScrollSelector()
			: base(
				new AssignerStateLookup(AssignerStateEnum.SelectTrackBusInput, "SelectInput"),
				new AssignerStateLookup(AssignerStateEnum.SelectMasterFader, "SelectFader"),
				new AssignerStateLookup(AssignerStateEnum.SelectMaster, "SelectMaster", "SelectedMaster", AssignerRegularity.Master),
				new AssignerStateLookup(AssignerStateEnum.SelectTrackBusPost, "SelectTrackBus", "SelectedTrackBus", AssignerRegularity.TrackBus),
				new AssignerStateLookup(AssignerStateEnum.SelectStem, "SelectStem", "SelectedStem", AssignerRegularity.Stem),
				new AssignerStateLookup(AssignerStateEnum.SelectMixMinus, "SelectMixMinus", "SelectedMixMinus", AssignerRegularity.MixMinus),
				new AssignerStateLookup(AssignerStateEnum.SelectAux, "SelectAux", "SelectedAux", AssignerRegularity.Aux),
				new AssignerStateLookup(AssignerStateEnum.MixMinusEq, "SelectEQ"),
				new AssignerStateLookup(AssignerStateEnum.MixMinusPanner, "SelectPanner"),
				new AssignerStateLookup(AssignerStateEnum.MixMinusDynamics1, "SelectDynamics1"),
				new AssignerStateLookup(AssignerStateEnum.MixMinusDynamics2, "SelectDynamics2"),
				new AssignerStateLookup(AssignerStateEnum.MixMinusInsert, "SelectInsert"),
				new AssignerStateLookup(AssignerStateEnum.MixMinusDelay, "SelectDelay"),
				new AssignerStateLookup(AssignerStateEnum.SelectPathEvents, "SelectPathEvents"))
		{
		}
	}
}
