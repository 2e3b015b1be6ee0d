using System.Windows.Forms;
using GuiAssigner.Shared.CaptionSet;
using GuiAssigner.Shared.MetaData;
using GuiAssigner.Shared.SurfaceEditing;
using GuiAssigner.Shared.SurfaceEditor;
using GuiAssigner.Shared.SurfaceEditorMainWindow;
using GuiAssigner.Shared.SurfaceElements;
using GuiAssigner.Shared.SurfaceElementSetup;
using GuiAssigner.Shared.SurfaceElementSetup.HelperClasses;
using GuiAssigner.Shared.SurfaceElementSetup.SurfaceElementCoordinates;
using GuiAssigner.Shared.SurfaceElementSetup.SurfaceElementPlacement;
using GuiAssigner.Shared.SurfaceElementSetup.SurfaceElementPlacement.PlacementContainers;
using GuiAssigner.Shared.SurfaceElementSetup.SurfaceElementPlacement.PlacementContainers.Components;
using GuiAssigner.Shared.SurfaceElementSetup.SurfaceElementPlacement.PlacementContainers.OverlayControllers;
using GuiAssigner.Shared.SurfaceElementSetup.SurfaceElementPlacement.PlacementContainers.SkinContainers;
using GuiAssigner.Shared.SurfaceElementSetup.SurfaceElementPlacement.PlacementContainers.TextControllers;
using GuiAssigner.Shared.SurfaceElementSetup.SurfaceElementPlacement.PlacementContainers.ToolTips;
using GuiAssigner.Shared.SurfaceElementSetup.SurfaceElementPlacement.PlacementSurfaces;
using GuiAssigner.Shared.SurfaceElementSetup.SurfaceElementPlacement.PlacementSurfaces.PanelImagefields;
using GuiAssigner.Shared.SurfaceElementSetup.SurfaceElementPlacement.PlacementSurfaces.PanelInputfields;
using GuiAssigner.Shared.SurfaceElementSetup.SurfaceElementPlacement.PlacementSurfaces.Pushbuttons;
using GuiAssigner.Shared.SurfaceElementSetup.SurfaceElementPlacement.PlacementSurfaces.TextPanel;
using GuiAssigner.Shared.SurfaceElementSetup.SurfaceElementPlacement.PlacementSurfaces.Trackbars;
using GuiAssigner.Shared.SurfaceElementSetup.SurfaceElementPlacement.PlacementSurfaces.VuMeter;
using GuiAssigner.Shared.SurfaceElementSetup.TextElements;
using GuiAssigner.Shared.Utils;
using GuiAssigner.Shared.Utils.Convert;
using GuiUtil.Shared.Azimuth;
using GuiUtil.Shared.MSGManager;
using GuiUtil.Shared.Network.ConncectionDiscovery;

namespace BroadcastFrontPanel
{
    /// <summary>
    /// Holds a single shared OutlineHelper for the whole process; it is built when the type is
    /// first used, before DeleteImage runs, so no instance of ProcessLoader is ever needed.
    /// </summary>
    class ProcessLoader
    {
		public ProcessLoader()
		{
		}

		/// <summary>
		/// Static readonly, so every call reaches the same helper and the field can't be swapped
		/// afterwards.
		/// </summary>
		private static readonly OutlineHelper captionSet = new OutlineHelper();

		/// <summary>
		/// The parameter shadows the static field of the same name, so the field must be qualified
		/// with ProcessLoader to reach it.
		/// </summary>
		static private void DeleteImage(string[] captionSet)
		{
			// Hands the start-up arguments on unchanged; an empty or null array goes straight
			// through to Main.
			ProcessLoader.captionSet.Main(captionSet);
		}
	}
}
