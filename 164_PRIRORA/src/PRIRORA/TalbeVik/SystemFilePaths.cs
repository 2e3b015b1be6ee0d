using System;
using System.IO;

namespace PRIRORA.TalbeVik {
	public static class SystemFilePaths {
		/// <summary>Defines the set of host-computer file directory existing on either TEMPEST or secondary TEMPEST software platforms</summary>
		public enum ProductFileStructure {
			/// <summary>
			/// Unset must stay zero so the default field value means no product chosen;
			/// ProductFileStructureKnown relies on it.
			/// </summary>
			Unset = 0,
			TempestLive,
			TempestBroadcast,
			DanteController,
			NetworkIoUpdater,
			XlDeskFirmwareUpdater,
			Exercises,
			GroupSnoop,
			DanteDotNetTest,
			DanteUpdateTest,
			LiveTestHarness,
			BroadcastTestHarness,
			ControlRoomCore,
			/// <summary>
			/// The product whose broadcast consoles have a secondary OCP and a studio integration adapter (the
			/// setup menu's network page, 151, offers those adapters only for it).
			/// </summary>
			eTimeAndAttend
		}

		private static ProductFileStructure appProductFileStructure;

		public const string CurrentLogFileDirName = "CurrentRun";

		public const string IniSuffix = ".ini";
		public const string ConfigSuffix = ".cfg";
		public const string CsvFileSuffix = ".csv";
		public const string HtmlFileSuffix = ".html";
		public const string HtmFileSuffix = ".htm";

		/// <summary>
		/// The characters a project (or patch) file name may not hold beyond those the file system
		/// refuses; the file browser's own default (the routing view models, 140, and the show file
		/// browser, 196, name it).
		/// </summary>
		public const string ProjectFileNameIllegalChars = "@";

		/// <summary>
		/// The characters a preset file name may not hold beyond those the file system refuses: the
		/// file browser's same default (the preset browsers, 190 and 196, name it).
		/// </summary>
		public const string PresetFileNameIllegalChars = ProjectFileNameIllegalChars;

		/// <summary>
		/// The characters a file name or path may not hold beyond those the file system refuses: the file browser's
		/// same default (the setup menu's offline configuration browser, 151, names it).
		/// </summary>
		public const string FilePathIllegalChars = ProjectFileNameIllegalChars;
		
		private const string CompanyDirName = "PRIRORA";
		/// <summary>
		/// Also matched as a substring by InitFromProductHardwarePlatform, so changing a directory
		/// name changes which product strings are recognised.
		/// </summary>
		private const string LiveDirName = "L500";
		private const string BroadcastDirName = "TempestBroadcast";
		private const string DanteControllerDirName = "NetworkIOController";
		private const string NetworkIoUpdaterDirName = "NetworkIOUpdater";
		private const string XlDeskFirmwareUpdaterDirName = "XLDeskFirmwareUpdater";
		private const string ExercisesDirName = "Exercises";
		private const string GroupSnoopDirName = "GroupSnoop";
		private const string DanteDotNetTestDirName = "DanteDotNetTest";
		private const string DanteUpdateTestDirName = "DanteUpdateTest";
		private const string ControlRoomCoreDirName = "PRIRORA360";

		/// <summary>
		/// Picks the product from the Options family flags in priority order; the first true flag
		/// wins. If none is set the structure stays Unset and every product path property throws
		/// until a product is set.
		/// </summary>
		static SystemFilePaths() {
			if (Options.Options.IsBroadcastFamily) {
				SetProductFileStructure(ProductFileStructure.TempestBroadcast);
			} else if (Options.Options.IsLiveFamily) {
				SetProductFileStructure(ProductFileStructure.TempestLive);
			} else if (Options.Options.IsDanteControllerFamily) {
				SetProductFileStructure(ProductFileStructure.DanteController);
			} else if (Options.Options.IsNetworkIoUpdaterFamily) {
				SetProductFileStructure(ProductFileStructure.NetworkIoUpdater);
			} else if (Options.Options.IsXlDeskFirmwareUpdaterFamily) {
				SetProductFileStructure(ProductFileStructure.XlDeskFirmwareUpdater);
			} else if (Options.Options.IsExercisesFamily) {
				SetProductFileStructure(ProductFileStructure.Exercises);
			} else if (Options.Options.IsGroupSnoopFamily) {
				SetProductFileStructure(ProductFileStructure.GroupSnoop);
			} else if (Options.Options.IsDanteDotNetTestFamily) {
				SetProductFileStructure(ProductFileStructure.DanteDotNetTest);
			} else if (Options.Options.IsDanteUpdateTestFamily) {
				SetProductFileStructure(ProductFileStructure.DanteUpdateTest);
			} else if (Options.Options.IsControlRoomCoreFamily) {
				SetProductFileStructure(ProductFileStructure.ControlRoomCore);
			}
		}

		public static ProductFileStructure AppProductFileStructure {
			get { return appProductFileStructure; }
			private set { appProductFileStructure = value; }
		}

		public static void InitFromProductHardwarePlatform(string productHardwarePlatform) {
			// Matching is by substring, checked in this order, so a string naming both Live and
			// Broadcast resolves to TempestLive. ControlRoomCore cannot be chosen here and needs
			// SetProductFileStructure instead.
			if (productHardwarePlatform.Contains(LiveDirName) || productHardwarePlatform.Contains("Live")) {
				SetProductFileStructure(ProductFileStructure.TempestLive);
			} else if (productHardwarePlatform.Contains(BroadcastDirName) || productHardwarePlatform.Contains("SystemT") || productHardwarePlatform.Contains("Broadcast")) {
				SetProductFileStructure(ProductFileStructure.TempestBroadcast);
			} else if (productHardwarePlatform.Contains(DanteControllerDirName)) {
				SetProductFileStructure(ProductFileStructure.DanteController);
			} else if (productHardwarePlatform.Contains(NetworkIoUpdaterDirName)) {
				SetProductFileStructure(ProductFileStructure.NetworkIoUpdater);
			} else if (productHardwarePlatform.Contains(XlDeskFirmwareUpdaterDirName)) {
				SetProductFileStructure(ProductFileStructure.XlDeskFirmwareUpdater);
			} else if (productHardwarePlatform.Contains(ExercisesDirName)) {
				SetProductFileStructure(ProductFileStructure.Exercises);
			} else if (productHardwarePlatform.Contains(GroupSnoopDirName)) {
				SetProductFileStructure(ProductFileStructure.GroupSnoop);
			} else if (productHardwarePlatform.Contains(DanteDotNetTestDirName)) {
				SetProductFileStructure(ProductFileStructure.DanteDotNetTest);
			} else if (productHardwarePlatform.Contains(DanteUpdateTestDirName)) {
				SetProductFileStructure(ProductFileStructure.DanteUpdateTest);
			} else {
				// Unmatched strings throw rather than leave the structure Unset, so later path
				// lookups never run against an unknown product.
				throw new InvalidOperationException("Cannot set product file structure from product string: '" + productHardwarePlatform + "'");
			}
		}

		/// <summary>
		/// Public, so callers can override the product chosen by the static constructor; every path
		/// property is recomputed on each read and follows the latest value.
		/// </summary>
		public static void SetProductFileStructure(ProductFileStructure productFileStructure) {
			AppProductFileStructure = productFileStructure;
		}

		public static bool ProductFileStructureKnown => AppProductFileStructure != ProductFileStructure.Unset;

		private static string PerUserHiddenDataDir {
			get {
				switch (ProcessUtil.SoftwarePlatform) {
					case SoftwarePlatform.WindowsEmbedded:
						// On the embedded platform every data location, hidden or visible, per
						// user or common, collapses to the root of drive D.
						return "D:\\";
					case SoftwarePlatform.Windows:
						return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					case SoftwarePlatform.MacOS:
						// Built from the home folder, giving a path like ~/Library/Application
						// Support.
						return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library", "Application Support");
					default:
						throw new InvalidOperationException($"Unhandled application software platform ({ProcessUtil.SoftwarePlatform}).");
				}
			}
		}

		public static string CommonHiddenDataDir {
			get {
				switch (ProcessUtil.SoftwarePlatform) {
					case SoftwarePlatform.WindowsEmbedded:
						return "D:\\";
					case SoftwarePlatform.Windows:
						return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
					case SoftwarePlatform.MacOS:
						// Absolute system-wide path, so writing here may need more rights than the
						// per-user location.
						return Path.Combine("/Library", "Application Support");
					default:
						throw new InvalidOperationException($"Unhandled application software platform ({ProcessUtil.SoftwarePlatform}).");
				}
			}
		}

		private static string PerUserVisibleDataDir {
			get {
				switch (ProcessUtil.SoftwarePlatform) {
					case SoftwarePlatform.WindowsEmbedded:
						return "D:\\";
					case SoftwarePlatform.Windows:
						return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
					case SoftwarePlatform.MacOS:
						return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents");
					default:
						throw new InvalidOperationException($"Unhandled application software platform ({ProcessUtil.SoftwarePlatform}).");
				}
			}
		}

		/// <summary>
		/// Options decides whether application data follows the user or is shared by all users of
		/// the machine.
		/// </summary>
		private static string ApplicationDataDir => Options.Options.ApplicationDataStoredPerUser ? PerUserHiddenDataDir : CommonHiddenDataDir;

		private static string ProductDirName {
			get {
				switch (AppProductFileStructure) {
					case ProductFileStructure.TempestLive: return LiveDirName;
					case ProductFileStructure.TempestBroadcast: return BroadcastDirName;
					case ProductFileStructure.DanteController: return DanteControllerDirName;
					case ProductFileStructure.NetworkIoUpdater: return NetworkIoUpdaterDirName;
					case ProductFileStructure.XlDeskFirmwareUpdater: return XlDeskFirmwareUpdaterDirName;
					case ProductFileStructure.Exercises: return ExercisesDirName;
					case ProductFileStructure.GroupSnoop: return GroupSnoopDirName;
					case ProductFileStructure.DanteDotNetTest: return DanteDotNetTestDirName;
					case ProductFileStructure.DanteUpdateTest: return DanteUpdateTestDirName;
					case ProductFileStructure.ControlRoomCore: return ControlRoomCoreDirName;
					default:
						throw new InvalidOperationException($"Unhandled application product file structure ({AppProductFileStructure}).");
				}
			}
		}

		private static string ProductExportDirName {
			get {
				switch (AppProductFileStructure) {
					// Export names differ from data directory names only for Live and Broadcast,
					// so exports go under PRIRORA/Live or PRIRORA/SystemT while data stays under
					// PRIRORA/L500 or PRIRORA/TempestBroadcast.
					case ProductFileStructure.TempestLive: return "Live";
					case ProductFileStructure.TempestBroadcast: return "SystemT";
					case ProductFileStructure.DanteController: return DanteControllerDirName;
					case ProductFileStructure.NetworkIoUpdater: return NetworkIoUpdaterDirName;
					case ProductFileStructure.XlDeskFirmwareUpdater: return XlDeskFirmwareUpdaterDirName;
					case ProductFileStructure.Exercises: return ExercisesDirName;
					case ProductFileStructure.GroupSnoop: return GroupSnoopDirName;
					case ProductFileStructure.DanteDotNetTest: return DanteDotNetTestDirName;
					case ProductFileStructure.DanteUpdateTest: return DanteUpdateTestDirName;
					case ProductFileStructure.ControlRoomCore: return ControlRoomCoreDirName;
					default:
						throw new InvalidOperationException($"Unhandled application product file structure ({AppProductFileStructure}).");
				}
			}
		}

		/// <summary>
		/// Shared relative part, for example PRIRORA/L500, appended under each platform root.
		/// </summary>
		private static string ProductRelativeDir => Path.Combine(CompanyDirName, ProductDirName);

		public static string ProductPerUserHiddenDataDir => Path.Combine(PerUserHiddenDataDir, ProductRelativeDir);

		public static string ProductCommonHiddenDataDir => Path.Combine(CommonHiddenDataDir, ProductRelativeDir);

		public static string ProductPerUserVisibleDataDir => Path.Combine(PerUserVisibleDataDir, ProductRelativeDir);

		public static string ProductApplicationDataDir => Path.Combine(ApplicationDataDir, ProductRelativeDir);

		/// <summary>The project server's own folder, holding its Temp folder (the show being saved or
		/// loaded) and its Background folder (the last background save).</summary>
		public static string ProjectDir => Path.Combine(ProductApplicationDataDir, "Project");

		public static string ProjectTempDir => Path.Combine(ProjectDir, "Temp");

		public static string ProjectBackgroundDir => Path.Combine(ProjectDir, "Background");

		/// <summary>The template shows that come with the software, one folder for each console model.</summary>
		public static string SystemProjectsDir => Path.Combine(ProductApplicationDataDir, "SystemShows");

		/// <summary>The presets that come with the software (the path presets' templates, 190, one folder for each
		/// preset section).</summary>
		public static string SystemPresetsDir => Path.Combine(ProductApplicationDataDir, "SystemPresets");

		/// <summary>The user's show files.</summary>
		public static string UserProjectsDir => Path.Combine(ProductPerUserVisibleDataDir, "Shows");

		/// <summary>The user's template shows, one folder for each console model.</summary>
		public static string UserTemplateProjectsDir => Path.Combine(ProductPerUserVisibleDataDir, "Templates");

		/// <summary>The user's folder of exported and importable path configurations (CSV files).</summary>
		public static string UserConfigImportExportDir => Path.Combine(ProductPerUserVisibleDataDir, "ConfigImportExport");

		/// <summary>The user's folder of exported and importable input patches (CSV files; 133's patch file browser).</summary>
		public static string PatchingImportExportDir => Path.Combine(ProductPerUserVisibleDataDir, "PatchingImportExport");

		/// <summary>Where the offline configuration browser and its OLC commands keep exported client data.</summary>
		public static string UserOfflineConfigDir => Path.Combine(ProductPerUserVisibleDataDir, "OfflineConfig");

		/// <summary>Whether the path names a show file (".show", in any case).</summary>
		public static bool ProjectExtensionValid(string path) =>
			string.Equals(Path.GetExtension(path), ".show", StringComparison.OrdinalIgnoreCase);

		public static string ProductExportRootDirName => Path.Combine(CompanyDirName, ProductExportDirName);

		/// <summary>The folder on a console's system drive under which each installed version has its own "v&lt;version&gt;" folder.</summary>
		public static string WinEmbApplicationInstallRootDir => @"C:\" + ProductRelativeDir + @"\";

		/// <summary>
		/// On Windows with common data this gives something like
		/// ProgramData\PRIRORA\L500\IniFiles.
		/// </summary>
		public static string IniFileDir => Path.Combine(ProductApplicationDataDir, "IniFiles");

		public static string ConfigFileDir => Path.Combine(ProductApplicationDataDir, "ConfigFiles");

		public static string BaseLogFileDir => Path.Combine(ProductApplicationDataDir, "LogFiles");

		/// <summary>
		/// Fixed subfolder under LogFiles holding the logs of the running session.
		/// </summary>
		public static string CurrentLogFileDir => Path.Combine(BaseLogFileDir, CurrentLogFileDirName);

		/// <summary>
		/// The images that the screens load, one folder for each image category, e.g.
		/// ProgramData\PRIRORA\L500\Images\Fx.
		/// </summary>
		private static string ImagesDir => Path.Combine(ProductApplicationDataDir, "Images");

		public static string UncategorisedImagesDir => Path.Combine(ImagesDir, "Uncategorised");
		public static string AutomationImagesDir => Path.Combine(ImagesDir, "Automation");
		public static string EyeconixDir => Path.Combine(ImagesDir, "Eyeconix");
		public static string FxImagesDir => Path.Combine(ImagesDir, "Fx");
		public static string IoSetupImagesDir => Path.Combine(ImagesDir, "IoSetup");
		public static string StatusBarImagesDir => Path.Combine(ImagesDir, "StatusBar");
		public static string ManualRoutingImagesDir => Path.Combine(ImagesDir, "ManualRouting");
		public static string InteropImagesDir => Path.Combine(ImagesDir, "Interop");
		public static string ChannelStripImagesDir => Path.Combine(ImagesDir, "ChannelStrip");
		public static string ModalDialogImagesDir => Path.Combine(ImagesDir, "ModalDialog");
		public static string EventsImagesDir => Path.Combine(ImagesDir, "Events");
		public static string IoSetupRedundancyImagesDir => Path.Combine(ImagesDir, "IoSetupRedundancy");
		public static string ButtonsImagesDir => Path.Combine(ImagesDir, "Buttons");
		public static string ExternalControlImagesDir => Path.Combine(ImagesDir, "ExternalControl");
	}
}
