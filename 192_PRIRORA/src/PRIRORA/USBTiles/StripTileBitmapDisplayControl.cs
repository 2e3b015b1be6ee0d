/*
 * Lays out the regions of a strip tile from the size of its tile bitmap and keeps the per-path
 * state drawn on it: name, type, number, format, show mode, solo bus legends, DSP deallocation,
 * lock, query-fader, flip-to-fader and recall-protect flags. The constructor creates one
 * sub-control per piece of state and adds it to the tile. Prepare handlers mostly clear their
 * field and redraw unless the output is Disconnected. Display handlers store the new value and
 * redraw. All redrawing goes through the abstract DisplayPathName and DoDrawLegend. The nested
 * BargraphDisplayer reads the owner's bar-graph geometry and draws a bar scaled by a law built
 * from cached prepare arguments.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.DeviceManagement;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using Options;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.UtilsLib;

namespace PRIRORA.USBTiles
{
	/// <summary>
	/// Subclasses supply the actual drawing through DisplayPathName and DoDrawLegend. The fields
	/// here only record what those methods need to draw.
	/// </summary>
	public abstract class StripTileBitmapDisplayControl : SharedValueLegendTileBitmapDisplayControl
	{
		/// <summary>
		/// Used both when choosing a legend that fits and when drawing value strings, so the fitted
		/// text and the drawn text use the same font.
		/// </summary>
		protected const TileBitmapDisplayFonts.FontList LegendFont = TileBitmapDisplayFonts.FontList.Medium;

		/// <summary>
		/// Arrangement of regions on StripTile.
		/// </summary>
		protected readonly int PathNameX;
		/// <summary>
		/// Y positions are derived from the bitmap's quarter heights. For example, with
		/// OneQuarterHeight 8 and ThreeQuarterHeight 24, LabelLegendY is 26 and LabelLegendHeight
		/// is 6, so the label band covers rows 26 to 31.
		/// </summary>
		protected readonly int PathNameY;
		protected readonly int PathNameWidth;
		protected readonly int PathNameHeight;
		protected readonly int PadLockX;
		protected readonly int LabelLegendX1;
		protected readonly int LabelLegendX2;
		protected readonly int LabelLegendY;
		protected readonly int LabelLegendWidth;
		protected readonly int LabelLegendHeight;
		protected readonly int PadlockY;
		/// <summary>
		/// Not assigned in the constructor, so it stays 0 and the value legend starts at the left
		/// edge. PathNameX and ValueBarGraphX are the same.
		/// </summary>
		protected readonly int ValueLegendX;
		protected readonly int ValueLegendY;
		protected readonly int ValueLegendWidth;
		protected readonly int ValueLegendHalfWidth;
		protected readonly int ValueLegendHeight;
		protected readonly int ValueBarGraphX;
		protected readonly int ValueBarGraphY;
		protected readonly int ValueBarGraphWidth;
		protected readonly int ValueBarGraphHalfWidth;
		/// <summary>
		/// Is 6 for the live family and 10 for the broadcast family. For any other family it stays
		/// 0 after the assert, so the bar graph has no height.
		/// </summary>
		protected readonly int ValueBarGraphHeight;

		/// <summary>
		/// Slot 0 holds the first solo bus legend and slot 1 the second. Entries start as null, not
		/// empty, and are only written when the solo bus controls exist.
		/// </summary>
		protected readonly string[] m_soloBusStrings = new string[2];
		protected string m_pathName;
		protected string m_pathFormat;									// like 5.1
		protected string m_pathType;
		protected string m_pathNumber;
		protected PathLabelLcd m_showMode;
		/// <summary>
		/// Is true only when the DSPDeallocated LED is On. A non-Disconnected prepare clears it.
		/// Changes redraw the path name rather than the legend.
		/// </summary>
		protected bool m_dspDeallocated;
		protected bool m_isPathLocked;
		protected bool m_recallProtected;
		/// <summary>
		/// Written by DrawLegend, by Prepare when not flipped to fader, and by ToggleStripTile when
		/// flipping back.
		/// </summary>
		protected OutputValidity m_outputValid;
		protected OutputValidity m_faderGainOutputValid; //< the validity of displaying the last known fader gain
		protected string m_lastLegend;									// The displayed legend on value panel
		/// <summary>
		/// Instructs TileBitmap refresh to update value panel with value from FaderGain instead of
		/// normal source.
		/// </summary>
		protected bool m_flipToFader;

		/// <summary>
		/// Kept as a field so that channel name option changes can ask it to refresh its display.
		/// </summary>
		private readonly EventAssignerControl m_NameControl;
		/// <summary>
		/// This is the bar graph displayer online. It is null when not active.
		/// </summary>
		private BargraphDisplayer m_thedisplayer;

		protected bool m_inQueryFaderMode;                              // When this is TRUE then the Bottom line is inverted
		/// <summary>
		/// Each sub-control shares this control's regularity, regular and index, and its name is
		/// this control's name plus a suffix. Its handlers write into the fields above.
		/// </summary>
		protected StripTileBitmapDisplayControl(Tile tile, string name, AssignerRegularity regularity, int regular, int index, TileBitmapDisplay tileBitmapDisplay)
		: base(name, regularity, regular, index, tileBitmapDisplay)
		{
			ObserveRecentlyMovedState = false;
			TileBitmap tileBitmap = tileBitmapDisplay.Bitmap;
			PathNameY = tileBitmap.OneQuarterHeight - 1;
			PathNameWidth = tileBitmap.Width;
			PathNameHeight = tileBitmap.HalfHeight;
			LabelLegendX1 = 0;
			LabelLegendX2 = tileBitmap.HalfWidth;
			LabelLegendY = tileBitmap.ThreeQuarterHeight + 2;
			LabelLegendWidth = tileBitmap.HalfWidth;
			LabelLegendHeight = tileBitmap.OneQuarterHeight - 2;
			PadLockX = 0;
			PadlockY = LabelLegendY + 1;
			ValueLegendY = tileBitmap.ThreeQuarterHeight + 2;
			ValueLegendWidth = tileBitmap.Width;
			ValueLegendHalfWidth = tileBitmap.HalfWidth;
			ValueLegendHeight = tileBitmap.OneQuarterHeight - 2;
			ValueBarGraphY = 0;
			ValueBarGraphWidth = tileBitmap.Width;
			ValueBarGraphHalfWidth = tileBitmap.HalfWidth;
			if (Options.Options.IsLiveFamily)
			{
				ValueBarGraphHeight = 6;
			}
			else if (Options.Options.IsBroadcastFamily)
			{
				ValueBarGraphHeight = 10;
			}
			else
			{
				// If this assert returns, ValueBarGraphHeight is left at its default of 0.
				PriroraAssert.Assert(false, "Unhandled product family.");
			}

			// Its Prepare handler clears the path name and its Display handler sets it.
			m_NameControl = new EventAssignerControl(name + ".PathName", regularity, regular, index);
			m_NameControl.DisplayChanged += ProcessStripTileData;
			m_NameControl.PrepareChanged += GetStripTileData;
			tile.AddControl(m_NameControl);

			EventAssignerControl pathTypeControl = new EventAssignerControl(name + ".PathType", regularity, regular, index);
			pathTypeControl.PrepareChanged += RemoveDataFromStripTileAtDisposal;
			pathTypeControl.DisplayChanged += AddImageToStripTile;
			tile.AddControl(pathTypeControl);

			EventAssignerControl pathNumberControl = new EventAssignerControl(name + ".PathNumber", regularity, regular, index);
			pathNumberControl.PrepareChanged += DeletePropWhenStripTileChanges;
			pathNumberControl.DisplayChanged += RemoveDataFromStripTile;
			tile.AddControl(pathNumberControl);

			EventAssignerControl pathFormatControl = new EventAssignerControl(name + ".PathFormat", regularity, regular, index);
			pathFormatControl.DisplayChanged += AddDataWhenStripTileChanges;
			pathFormatControl.PrepareChanged += AddNullWagonToStripTile;
			tile.AddControl(pathFormatControl);

			EventAssignerControl showModeControl = new EventAssignerControl(name + ".ShowMode", regularity, regular, index);
			showModeControl.DisplayChanged += FinishAddPathTypeToStripTile;
			tile.AddControl(showModeControl);

			// Without this option the solo bus slots are never written and stay null.
			if (Options.Options.HasSoloBussesAndChans)
			{
				EventAssignerControl soloBus1Control = new EventAssignerControl(name + ".SoloBus1", regularity, regular, index);
				soloBus1Control.DisplayChanged += CompleteAddImageToStripTile;
				soloBus1Control.PrepareChanged += PutWagonOnTrainWhenFinished;
				tile.AddControl(soloBus1Control);

				EventAssignerControl soloBus2Control = new EventAssignerControl(name + ".SoloBus2", regularity, regular, index);
				soloBus2Control.DisplayChanged += FinishPuttingDataOnStripTile;
				soloBus2Control.PrepareChanged += PutDataOnStripTileWhenFinished;
				tile.AddControl(soloBus2Control);
			}

			EventAssignerControl DSPDeallocatedControl = new EventAssignerControl(name + ".DSPDeallocated", regularity, regular, index);
			DSPDeallocatedControl.PrepareChanged += UpdateStripTileWhenFinished;
			DSPDeallocatedControl.DisplayChanged += DoneAddDataToStripTile;
			tile.AddControl(DSPDeallocatedControl);

			EventAssignerControl FlipToFaderControl = new EventAssignerControl(name + ".FlipToFader", regularity, regular, index);
			FlipToFaderControl.DisplayChanged += ToggleStripTile;
			tile.AddControl(FlipToFaderControl);

			// This control is added after the path-state sub-controls and before the lock and
			// query-fader controls.
			tile.AddControl(this);

			if (Options.Options.HasPathLayerLock)
			{
				// The lock and query-fader controls are added after this control.
				EventAssignerControl LockControl = new EventAssignerControl(name + ".IsPathLocked", regularity, regular, index);
				LockControl.DisplayChanged += ChangePriorityInStripTile;
				tile.AddControl(LockControl);
			}

			EventAssignerControl queryFaders = new EventAssignerControl(name + ".QueryFaders", regularity, regular, index);
			queryFaders.DisplayChanged += end_RemoveTextFromStripTile;
			tile.AddControl(queryFaders);

			if (Options.Options.HasChannelNameOptionSetting)
			{
				// Subscribes to every channel name option in priority order. A change to any of
				// them makes the path-name control refresh its display.
				foreach (ChannelNameOption channelNameOption in ChannelNameOptionHelper.PriorityOrder)
				{
					FunctionViewerControl priorityEntry = (FunctionViewerControl)SystemSettingsViewer.TheSettingsViewer.CurrentChannelNameOptions[channelNameOption];
					priorityEntry.ValueChanged += AppendImageFromStripTile;
				}
			}
			if (Options.Options.HasAutomationProtectFilter)
			{
				EventAssignerControl recallProtectControl = new EventAssignerControl(name + ".PathSnapshotProtect", regularity, regular, index);
				recallProtectControl.DisplayChanged += DoneRemoveDataFromStripTile;
				recallProtectControl.PrepareChanged += DeletePropFromStripTileWhenFinished;
				tile.AddControl(recallProtectControl);
			}
		}


		/// <summary>
		/// Any LED status other than Off counts as locked, whereas several other handlers here test
		/// only for On.
		/// </summary>
		private void ChangePriorityInStripTile(object sender, ValueEventArgs e)
		{
			LedValueEventArgs args = e as LedValueEventArgs;
			if (args == null)
			{
				return;
			}

			m_isPathLocked = !(args.LedStatus == LedStatus.Off);
			DoDrawLegend();
		}


		private void AppendImageFromStripTile(object sender, EventArgs e)
		{
			m_NameControl.RefreshDisplay();
		}

		/// <summary>
		/// Each call creates a new displayer and overwrites the stored one. The caller receives it
		/// as the IDisplaysLegendOrValue to drive.
		/// </summary>
		public IDisplaysLegendOrValue AddBargraphDisplayer()
		{
			m_thedisplayer = new BargraphDisplayer(this);
			return m_thedisplayer;
		}



		/// <summary>
		/// Redraws only when the query-fader state actually changes.
		/// </summary>
		private void end_RemoveTextFromStripTile(object sender, ValueEventArgs e)
		{
			LedValueEventArgs args = e as LedValueEventArgs;
			if (args == null)
			{
				return;
			}

			bool inQueryFaderMode = !(args.LedStatus == LedStatus.Off);
			if (m_inQueryFaderMode != inQueryFaderMode)
			{
				m_inQueryFaderMode = inQueryFaderMode;
				DoDrawLegend();
			}
		}


		/// <summary>
		/// Read by DrawValueString to draw the value line inverted.
		/// </summary>
		protected bool InvertBottomLineOfDisplay
		{
			get
			{
				return m_inQueryFaderMode || m_flipToFader;
			}
		}

		/// <summary>
		/// Always caches the incoming validity. While flipped to fader it leaves m_outputValid and
		/// the display alone; ToggleStripTile copies the cached value across on flip back.
		/// </summary>
		public override void Prepare(PrepareEventArgs args)
		{
			if (args == null)
			{
				return;
			}

			m_faderGainOutputValid = args.OutputValid;
			if (m_flipToFader)
			{
				return;
			}

			m_outputValid = m_faderGainOutputValid;
			DoDrawLegend();
		}


		/// <summary>
		/// Clear the path type.
		/// </summary>
		private void RemoveDataFromStripTileAtDisposal(object sender, PrepareEventArgs e)
		{
			// The field is cleared before the check, so a Disconnected prepare blanks the type
			// without redrawing, while null args still redraw. The number, format, name and solo
			// bus prepare handlers below follow the same pattern.
			m_pathType = string.Empty;
			if (e != null && e.OutputValid == OutputValidity.Disconnected)
			{
				return;
			}

			DoDrawLegend();
		}


		private void DeletePropWhenStripTileChanges(object sender, PrepareEventArgs e)
		{
			m_pathNumber = string.Empty;
			if (e != null && e.OutputValid == OutputValidity.Disconnected)
			{
				return;
			}

			DoDrawLegend();
		}


		private void AddNullWagonToStripTile(object sender, PrepareEventArgs e)
		{
			m_pathFormat = string.Empty;
			if (e != null && e.OutputValid == OutputValidity.Disconnected)
			{
				return;
			}

			DoDrawLegend();
		}


		private void GetStripTileData(object sender, PrepareEventArgs e)
		{
			// Clears the name but redraws through DisplayPathName instead of DoDrawLegend.
			m_pathName = string.Empty;
			if (e != null && e.OutputValid == OutputValidity.Disconnected)
			{
				return;
			}

			DisplayPathName();
		}


		private void PutWagonOnTrainWhenFinished(object sender, PrepareEventArgs e)
		{
			m_soloBusStrings[0] = string.Empty;
			if (e != null && e.OutputValid == OutputValidity.Disconnected)
			{
				return;
			}

			DoDrawLegend();
		}


		private void PutDataOnStripTileWhenFinished(object sender, PrepareEventArgs e)
		{
			m_soloBusStrings[1] = string.Empty;
			if (e != null && e.OutputValid == OutputValidity.Disconnected)
			{
				return;
			}

			DoDrawLegend();
		}


		private void UpdateStripTileWhenFinished(object sender, PrepareEventArgs e)
		{
			// Unlike the clearing handlers, this one does nothing for null args or a Disconnected
			// output.
			if (e != null && e.OutputValid != OutputValidity.Disconnected)
			{
				m_dspDeallocated = false;
				DisplayPathName();
			}
		}


		private void DeletePropFromStripTileWhenFinished(object sender, PrepareEventArgs e)
		{
			if (e != null && e.OutputValid != OutputValidity.Disconnected)
			{
				m_recallProtected = false;
				DoDrawLegend();
			}
		}

		/// <summary>
		/// Unlike Prepare, this records the validity regardless of the flip-to-fader state.
		/// </summary>
		protected override void DrawLegend(PrepareEventArgs args)
		{
			m_outputValid = args.OutputValid;
			// For a non-empty legend list, FindStringToFit picks one entry that fits the value
			// legend area in LegendFont. Null or empty lists give an empty legend.
			if (args.Legends == null || args.Legends.Length < 1)
			{
				m_lastLegend = string.Empty;
			}
			else
			{
				List<string> legendList = new List<string>(args.Legends);
				m_lastLegend = FindStringToFit(legendList, ValueLegendX, ValueLegendY, ValueLegendWidth, ValueLegendHeight, LegendFont, true);
			}

			// While resetting, the value legend area is blanked and sent at once, before the
			// subclass redraw.
			if (m_outputValid == OutputValidity.Resetting)
			{
				BitmapDisplay.Bitmap.FillRectangle(TileBitmap.OffBrush, ValueLegendX, ValueLegendY, ValueLegendWidth, ValueLegendHeight);
				BitmapDisplay.Send();
			}
			DoDrawLegend();
		}

		protected abstract void DisplayPathName();
		protected abstract void DoDrawLegend();

		protected override void DrawValueString(string valueString)
		{
			TileBitmap tileBitmap = BitmapDisplay.Bitmap;
			if (tileBitmap == null)
			{
				return;
			}
			// Centred in the value legend area and inverted when in query-fader or flip-to-fader
			// mode. Does nothing when there is no bitmap.
			tileBitmap.DrawString(valueString,
				ValueLegendX, ValueLegendY, ValueLegendWidth, ValueLegendHeight,
				LegendFont,
				false,
				StringAlignment.Center,
				StringAlignment.Center,
				false,
				InvertBottomLineOfDisplay,
				false);
			BitmapDisplay.Send();
		}
		/// <summary>
		/// Display a new path name.
		/// </summary>
		private void ProcessStripTileData(object sender, EventArgs e)
		{
			// Channel-name-option args take precedence. The name is the derived string, followed
			// by a space and the format string when that is non-empty; for example "Vox" and "5.1"
			// give "Vox 5.1". A null derived string leaves the old name in place.
			ChannelNameOptionDisplayValueEventArgs strdispargs = e as ChannelNameOptionDisplayValueEventArgs;
			if (strdispargs != null)
			{
				string displayString = DisplayUtils.DisplayStrings.ChannelNameOptionPriorityStack.GetChannelNameOptionDerivedString(strdispargs);
				if (displayString != null)
				{
					m_pathName = (strdispargs.FormatCompString.Length > 0) ? displayString + " " + strdispargs.FormatCompString : displayString;
					DisplayPathName();
				}
			}
			else
			{
				// Falls back to plain name args, using the long name.
				NameDisplayValueEventArgs velargs = e as NameDisplayValueEventArgs;
				if (velargs != null)
				{
					NameDisplayValueEventArgs valueArgs = velargs;
					string s = (valueArgs.FormatCompString.Length > 0) ? valueArgs.LongName + " " + valueArgs.FormatCompString : valueArgs.LongName;
					// s can be null only when the format string is empty and LongName is null,
					// because concatenation with a non-empty format never yields null.
					if (s != null)
					{
						m_pathName = s;
						DisplayPathName();
					}
				}
			}
		}

		private void DoneAddDataToStripTile(object sender, ValueEventArgs e)
		{
			LedValueEventArgs valargs = e as LedValueEventArgs;
			if (valargs != null)
			{
				// Only On counts as deallocated.
				m_dspDeallocated = valargs.LedStatus == LedStatus.On;
				DisplayPathName();
			}
		}
		/// <summary>
		/// Display the path type.
		/// </summary>
		private void AddImageToStripTile(object sender, ValueEventArgs e)
		{
			StringListValueEventArgs valargs = e as StringListValueEventArgs;
			if (valargs == null)
			{
				return;
			}
			// Of the offered strings, the longest one is kept.
			m_pathType = valargs.LongestString();
			DoDrawLegend();
		}

		/// <summary>
		/// Display the show mode.
		/// </summary>
		private void FinishAddPathTypeToStripTile(object sender, ValueEventArgs e)
		{
			EnumValueEventArgs<PathLabelLcd> valargs = e as EnumValueEventArgs<PathLabelLcd>;
			if (valargs == null)
			{
				return;
			}
			m_showMode = valargs.EnumValue;
			DoDrawLegend();
		}

		/// <summary>
		/// Display the Path Number.
		/// </summary>
		private void RemoveDataFromStripTile(object sender, ValueEventArgs e)
		{
			TextValueEventArgs valargs = e as TextValueEventArgs;
			if (valargs == null)
			{
				return;
			}
			m_pathNumber = valargs.TxtValue;
			DoDrawLegend();
		}

		/// <summary>
		/// Display the path format.
		/// </summary>
		private void AddDataWhenStripTileChanges(object sender, ValueEventArgs e)
		{
			TextValueEventArgs valargs = e as TextValueEventArgs;
			if (valargs == null)
			{
				return;
			}
			m_pathFormat = valargs.TxtValue;
			DoDrawLegend();
		}

		/// <summary>
		/// Display the first solo bus legend.
		/// </summary>
		private void CompleteAddImageToStripTile(object sender, ValueEventArgs e)
		{
			// Solo bus numbers passed on are one-based.
			AddDataToStripTile(1, e);
		}

		/// <summary>
		/// Display the second solo bus legend.
		/// </summary>
		private void FinishPuttingDataOnStripTile(object sender, ValueEventArgs e)
		{
			AddDataToStripTile(2, e);
		}

		/// <summary>
		/// Display a solo bus legend.
		/// </summary>
		/// <param name="soloBusStringIndex">One-based solo bus number.</param>
		private void AddDataToStripTile(int soloBusStringIndex, ValueEventArgs e)
		{
			EnumValueEventArgs<PathMainSoloFeedPoint> valargs = e as EnumValueEventArgs<PathMainSoloFeedPoint>;
			if (valargs == null)
			{
				return;
			}
			// Off clears the slot, so the legend for that bus disappears.
			if (valargs.EnumValue == PathMainSoloFeedPoint.Off)
			{
				m_soloBusStrings[soloBusStringIndex - 1] = string.Empty;
			}
			else
			{
				// Converts to a zero-based slot. For bus 2 the slot is 1 and the letter is 'B', so
				// the text becomes "SB:" followed by the two-character feed name.
				--soloBusStringIndex;
				string text = "" + (char) ('A' + soloBusStringIndex);
				text = "S" + text + ":" + SoloFeedNames.TwoCharDisplayName(valargs.EnumValue);
				m_soloBusStrings[soloBusStringIndex] = text;
			}
			DoDrawLegend();
		}


		/// <summary>
		/// Display the state of the FlipToFader signal.
		/// </summary>
		private void ToggleStripTile(object sender, ValueEventArgs e)
		{
			LedValueEventArgs valargs = e as LedValueEventArgs;
			if (valargs == null)
			{
				return;
			}
			bool flipToFader = valargs.LedStatus == LedStatus.On;
			// Repeated notifications of the same state are ignored.
			if (flipToFader == m_flipToFader)
			{
				return;
			}
			m_flipToFader = flipToFader;
			if (!m_flipToFader)
			{
				// This causes the valid indicator to be updated when we flip back to our path.
				m_outputValid = m_faderGainOutputValid;
			}
			DoDrawLegend();
		}

		/// <summary>
		/// Display the recall protect state.
		/// </summary>
		private void DoneRemoveDataFromStripTile(object sender, ValueEventArgs e)
		{
			LedValueEventArgs valargs = e as LedValueEventArgs;
			if (valargs == null)
			{
				return;
			}
			m_recallProtected = valargs.LedStatus == LedStatus.On;
			DoDrawLegend();
		}



		#region BargraphDisplayer

		/// <summary>
		/// Holds no geometry of its own; its properties read the owner's bar-graph fields on each
		/// access. It caches the last prepare args together with the law and zero position derived
		/// from them.
		/// </summary>
		public class BargraphDisplayer : IDisplaysLegendOrValue
		{
			private readonly StripTileBitmapDisplayControl m_stripTileBitmapDisplayControl;

			public BargraphDisplayer(StripTileBitmapDisplayControl stripTileBitmapDisplayControl)
			{
				m_stripTileBitmapDisplayControl = stripTileBitmapDisplayControl;
			}

			/// <summary>
			/// Stays null until the first prepare args arrive through DisplayValue.
			/// </summary>
			protected ILaw m_law;
			/// <summary>
			/// Pixel column of the value 0. It is null when the args are not real-valued or the
			/// travel range does not include zero.
			/// </summary>
			protected int? m_zeroPos;

			private TileBitmapDisplay BitmapDisplay
			{
				get
				{
					return m_stripTileBitmapDisplayControl.BitmapDisplay;
				}
			}

			private int m_x
			{
				get
				{
					return m_stripTileBitmapDisplayControl.ValueBarGraphX;
				}
			}

			private int m_y
			{
				get
				{
					return m_stripTileBitmapDisplayControl.ValueBarGraphY;
				}
			}

			private int m_width
			{
				get
				{
					return m_stripTileBitmapDisplayControl.ValueBarGraphWidth;
				}
			}

			private int m_height
			{
				get
				{
					return m_stripTileBitmapDisplayControl.ValueBarGraphHeight;
				}
			}

			private int m_half
			{
				get
				{
					return m_stripTileBitmapDisplayControl.ValueBarGraphHalfWidth;
				}
			}

			private PrepareEventArgs m_lastPrepareArgs;

			/// <summary>
			/// Blanks the bar area unless disconnected. It does not touch the cached args; the law
			/// is rebuilt in DisplayValue.
			/// </summary>
			void IDisplaysLegendOrValue.DisplayPrepareData(PrepareEventArgs args)
			{
				OutputValidity outputValid = args.OutputValid;
				if (outputValid == OutputValidity.Disconnected)
				{
					return;
				}
				TileBitmap tileBitmap = BitmapDisplay.Bitmap;
				if (tileBitmap != null)
				{
					tileBitmap.FillRectangle(TileBitmap.OffBrush, m_x, m_y, m_width, m_height);
					BitmapDisplay.Send();
				}
			}

			/// <summary>
			/// Clones the args only when they differ from the cache. It always resets the zero
			/// position and rebuilds the law from the cached copy.
			/// </summary>
			private void NewLawIfNeeded(PrepareEventArgs args)
			{
				if (args == null)
				{
					return;
				}
				// Cache the prepare args
				if (m_lastPrepareArgs == null || !m_lastPrepareArgs.Equals(args))
				{
					m_lastPrepareArgs = (PrepareEventArgs)args.Clone();
				}
				// Reinitialize these when new prepare data arrives.
				m_zeroPos = null;
				m_law = LawBuilder.MakeMeALaw(m_lastPrepareArgs, 1.0, 0.0, 0.25, false, null);
				RealPrepareEventArgs realPrepareArgs = m_lastPrepareArgs as RealPrepareEventArgs;
				if (realPrepareArgs != null)
				{
					// this knows that the bit map is the same size as the legend!
					if (realPrepareArgs.TravelMin <= 0.0 && realPrepareArgs.TravelMax >= 0.0)
					{
						// Scaled by the legend width, not the bar width. For example, with width
						// 128 and a law mapping 0 to 0.5, this gives (int)(0.5 * 127) = 63.
						m_zeroPos = (int) (m_law.FunctionToControl(0) * (m_stripTileBitmapDisplayControl.ValueLegendWidth - 1));
					}
				}
			}

			void IDisplaysLegendOrValue.DisplayValue(ValueDisplayStringGenerator generator, ValueEventArgs args, PrepareEventArgs prepareEventArgs,
				bool prepareQueueOverflow)
			{
				TileBitmap tileBitmap = BitmapDisplay.Bitmap;
				// The law is rebuilt only when the incoming prepare args differ from the cached
				// ones.
				if (prepareEventArgs != null && !prepareEventArgs.Equals(m_lastPrepareArgs))
				{
					NewLawIfNeeded(prepareEventArgs);
				}
				// Returns before clearing, so with no bitmap, no cached args, or a disconnected
				// output, the previous drawing stays.
				if (tileBitmap == null || m_lastPrepareArgs == null || m_lastPrepareArgs.OutputValid == OutputValidity.Disconnected)
				{
					return;
				}
				// The area is cleared first, so unhandled arg types and unlisted DisplayAs values
				// still send a blank bar.
				tileBitmap.ClearArea(m_x, m_y, m_width, m_height);

				RealValueEventArgs realArgs = args as RealValueEventArgs;
				if (realArgs != null)
				{
					if (m_law != null)
					{
						double normalized = m_law.FunctionToControl(realArgs.RealValue);
						switch (m_lastPrepareArgs.DisplayAs)
						{
							case DisplayAs.Bar:
							case DisplayAs.DotProperties:
							case DisplayAs.EqBarProperties:
							case DisplayAs.EqBarPropWithF:
							case DisplayAs.EqualityBereichProperties:
							case DisplayAs.EqualityBereichPropertiesMic:
							case DisplayAs.FBar:
							case DisplayAs.PropFBar:
							case DisplayAs.Proportion:
							case DisplayAs.QPropFBar:
							case DisplayAs.Resistance:
							case DisplayAs.TrimProportion:
							case DisplayAs.DotPanner:
							case DisplayAs.DotQuadPanner:
							case DisplayAs.DotQuadPannerWidth:
							case DisplayAs.PanButtons:
							case DisplayAs.GainBar:
							{
								// For example, normalized 0.75 on a width of 128 gives pos 95.
								int pos = (int) (normalized * (m_width - 1));
								tileBitmap.DrawGainBar(pos, m_zeroPos, m_x, m_y, m_width, m_height);
								break;
							}
							case DisplayAs.PannerBar:
							case DisplayAs.QPannerBar:
							{
								int pos = (int) (normalized * (m_width - 1));
								tileBitmap.DrawPannerBar(pos, m_zeroPos, m_x, m_y, m_width, m_height);
								break;
							}
							case DisplayAs.PannerWidthMc:
							case DisplayAs.PannerBarWidth:
								{
									// Measures the distance from the centre, so it is symmetric.
									// For example, normalized 0.75 or 0.25 on width 128 gives
									// (int)31.5 = 31, doubled to 62. The sign of the real value
									// picks the direction. The bar is inset by one row top and
									// bottom.
									int pos = (int) Math.Abs((normalized - 0.5)*(m_width - 2))*2;
									bool widthNeg = realArgs.RealValue < 0.0;
									tileBitmap.DrawPannerWidthBar(pos, widthNeg, m_x, m_y + 1, m_width, m_height - 2);
									break;
								}
							case DisplayAs.PannerWidthMi:
							case DisplayAs.QPannerBarWidth:
								{
									int halfwidth = m_width - 2;
									// Truncates before doubling, so pos is always even. For
									// example, normalized 0.75 on width 128 gives 47.25, truncated
									// to 47, doubled to 94.
									int pos = (int) (normalized*halfwidth/2.0)*2;
									tileBitmap.DrawPannerWidthBar(pos, false, m_x, m_y + 1, m_width, m_height - 2);
									break;
								}
							default:
								// Don't draw gain bars for all other DisplayAs enumerations.
								break;
						}
					}
				}
				else
				{
					// LED-ring args are drawn segment by segment from their individual LED states
					// and the centre LED state.
					DawLedRingValueEventArgs dawLedRingValueEventArgs = args as DawLedRingValueEventArgs;
					if (dawLedRingValueEventArgs != null)
					{
						List<bool> individualLedStates = dawLedRingValueEventArgs.GetIndividualLedStates();
						bool centreLedState = dawLedRingValueEventArgs.CentreLedState;
						tileBitmap.DrawIndividualSegmentsBar(individualLedStates, centreLedState, m_x, m_y, m_width, m_height);
					}
				}
				// Sent even when nothing was drawn after the clear.
				BitmapDisplay.Send();
			}
		}

		#endregion
	}
}
