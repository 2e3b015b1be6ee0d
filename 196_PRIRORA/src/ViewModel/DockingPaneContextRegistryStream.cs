/*
 * Builds, on first request, a fixed menu tree rooted at a "Menu Select" node and returns that same
 * tree on every later request. The MenuSelectBranch getter takes a lock and calls
 * BuildMenuSelectBranch only while the backing field is still null, so two threads asking at the
 * same moment build it once. Group nodes come from the inherited HideVector helper. Leaf entries
 * are FunctionMenuListNode wrappers around SoftKeyFunctionMenuItem, each with a label, a dotted
 * function key and AssignerRegularity.System.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.Routing.ViewModels;
using PRIRORA.UIFramework;

namespace ViewModel;

/// <summary>
/// Holds a single cached menu tree, and that tree is the only state the class keeps.
/// </summary>
internal class DockingPaneContextRegistryStream : DriveLayoutRegistryStream
{
	/// <summary>
	/// Null until the first read of MenuSelectBranch. After that it keeps pointing at the same
	/// fully built root.
	/// </summary>
	private MenuListNode menuSelectBranch;

	/// <summary>
	/// A private lock object that guards only the lazy build, so outside code cannot take the same
	/// lock.
	/// </summary>
	private readonly object syncRoot = new object();

	public MenuListNode MenuSelectBranch
	{
		get
		{
			// The null check and the build happen under one lock. Without it, two threads could
			// both see null, and each would build and assign a separate tree.
			lock (syncRoot)
			{
				if (menuSelectBranch == null)
				{
					BuildMenuSelectBranch();
				}
				return menuSelectBranch;
			}
		}
	}

	/// <summary>
	/// Runs under syncRoot while the field is null. It assigns the root first and then attaches all
	/// children before the getter returns, so callers never receive a partly filled tree.
	/// </summary>
	private void BuildMenuSelectBranch()
	{
		menuSelectBranch = DriveLayoutRegistryStream.HideVector("Menu Select");
		menuSelectBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Channel View", "ScreenPageRootItem.ChannelView", AssignerRegularity.System)));
		// Setup's children are added in this order: the Options sub-branch, six direct entries,
		// the Routing sub-branch, then three more entries (Mix Pass Manager, Showfiles, Presets).
		MenuListNode setup = DriveLayoutRegistryStream.HideVector("Setup");
		menuSelectBranch.AddChild(setup);
		// All thirteen Options leaves use the ScreenPageFullSetupOptionsItem key prefix. Direct
		// Setup leaves use ScreenPageFullSetupItem instead.
		MenuListNode options = DriveLayoutRegistryStream.HideVector("Options");
		setup.AddChild(options);
		options.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Console", "ScreenPageFullSetupOptionsItem.Console", AssignerRegularity.System)));
		options.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("System", "ScreenPageFullSetupOptionsItem.System", AssignerRegularity.System)));
		options.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("User", "ScreenPageFullSetupOptionsItem.User", AssignerRegularity.System)));
		options.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Path", "ScreenPageFullSetupOptionsItem.Path", AssignerRegularity.System)));
		options.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Meters", "ScreenPageFullSetupOptionsItem.Meters", AssignerRegularity.System)));
		options.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Network", "ScreenPageFullSetupOptionsItem.Network", AssignerRegularity.System)));
		options.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Surface to Engine Config", "ScreenPageFullSetupOptionsItem.SurfaceToEngine", AssignerRegularity.System)));
		options.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("External Communication", "ScreenPageFullSetupOptionsItem.ExternalCommunication", AssignerRegularity.System)));
		options.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Monitoring", "ScreenPageFullSetupOptionsItem.Monitoring", AssignerRegularity.System)));
		options.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Surface", "ScreenPageFullSetupOptionsItem.Surface", AssignerRegularity.System)));
		options.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("PA", "ScreenPageFullSetupOptionsItem.PA", AssignerRegularity.System)));
		options.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("DAW", "ScreenPageFullSetupOptionsItem.DAW", AssignerRegularity.System)));
		options.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Automation", "ScreenPageFullSetupOptionsItem.Automation", AssignerRegularity.System)));
		setup.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Console Configuration", "ScreenPageFullSetupItem.ConsoleConfiguration", AssignerRegularity.System)));
		setup.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Layer Manager", "ScreenPageFullSetupItem.LayerManager", AssignerRegularity.System)));
		setup.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("I/O Setup", "ScreenPageFullSetupItem.IOSetup", AssignerRegularity.System)));
		setup.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("I/O Management", "ScreenPageFullSetupItem.IOManagement", AssignerRegularity.System)));
		setup.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Path Live Setup", "ScreenPageFullSetupItem.PathLiveSetup", AssignerRegularity.System)));
		setup.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Event Management", "ScreenPageFullSetupItem.EventManager", AssignerRegularity.System)));
		// Routing and Patch Manager sit in their own group, but they keep the
		// ScreenPageFullSetupItem prefix like the other Setup leaves.
		MenuListNode routing = DriveLayoutRegistryStream.HideVector("Routing");
		setup.AddChild(routing);
		routing.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Routing", "ScreenPageFullSetupItem.Routing", AssignerRegularity.System)));
		routing.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Patch Manager", "ScreenPageFullSetupItem.PatchManager", AssignerRegularity.System)));
		setup.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Mix Pass Manager", "ScreenPageFullSetupItem.MixPass", AssignerRegularity.System)));
		setup.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Showfiles", "ScreenPageFullSetupItem.Showfiles", AssignerRegularity.System)));
		setup.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Presets", "ScreenPageFullSetupItem.Presets", AssignerRegularity.System)));
		// These three root entries are added after Setup, so the order under Menu Select is
		// Channel View, Setup, Automation, Overview, Effects. An "Automation" label also appears
		// under Options, but there it has a different key.
		menuSelectBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Automation", "ScreenPageRootItem.Automation", AssignerRegularity.System)));
		menuSelectBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Overview", "ScreenPageRootItem.Overview", AssignerRegularity.System)));
		menuSelectBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Effects", "ScreenPageRootItem.Effects", AssignerRegularity.System)));
	}
}
