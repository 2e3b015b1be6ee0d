using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
namespace ViewModel
{
	/// <summary>
	/// Builds the "Menu Select" branch, whose items open application screens and setup pages from a
	/// user-assignable key.
	/// </summary>
	internal class MenuSelectMenuBuilder : MenuBuilderBase
	{
		/// <summary>
		/// All items here share this regularity and use instance 0, so the function name string
		/// alone tells them apart.
		/// </summary>
		private const AssignerRegularity ScreenPageRegularity = (AssignerRegularity)3;

		private MenuListNode menuSelectBranch;

		private readonly object branchLock = new object();

		public MenuSelectMenuBuilder()
		{
		}

		public MenuListNode MenuSelectBranch
		{
			get
			{
				lock (this.branchLock)
				{
					bool flag = this.menuSelectBranch == null;
					if (flag)
					{
						// Built once under the lock; later reads return the same tree, so callers
						// must not rely on getting a fresh copy.
						this.BuildMenuSelectBranch();
					}
					return this.menuSelectBranch;
				}
			}
		}

		private void BuildMenuSelectBranch()
		{
			this.menuSelectBranch = MenuBuilderBase.NavigateBuilder("Menu Select");
			// Child order here is the order shown in the menu: Channel View, Setup, Automation,
			// Overview, Effects.
			this.menuSelectBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Channel View", "ScreenPageRootItem.ChannelView", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			// Setup is added to the root before it is filled; it is the same object that gets
			// filled, so the result is identical to filling it first.
			MenuListNode setupNode = MenuBuilderBase.NavigateBuilder("Setup");
			this.menuSelectBranch.AddChild(setupNode);
			// Options is the first child of Setup, so it is listed ahead of the direct setup pages
			// added below.
			MenuListNode optionsNode = MenuBuilderBase.NavigateBuilder("Options");
			setupNode.AddChild(optionsNode);
			// Options items use the "ScreenPageFullSetupOptionsItem." prefix, while the other
			// Setup pages use "ScreenPageFullSetupItem."; keep that split when adding pages.
			optionsNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Console", "ScreenPageFullSetupOptionsItem.Console", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			optionsNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("System", "ScreenPageFullSetupOptionsItem.System", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			optionsNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("User", "ScreenPageFullSetupOptionsItem.User", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			optionsNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Path", "ScreenPageFullSetupOptionsItem.Path", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			optionsNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Meters", "ScreenPageFullSetupOptionsItem.Meters", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			optionsNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Network", "ScreenPageFullSetupOptionsItem.Network", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			optionsNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Surface to Engine Config", "ScreenPageFullSetupOptionsItem.SurfaceToEngine", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			optionsNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("External Communication", "ScreenPageFullSetupOptionsItem.ExternalCommunication", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			optionsNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Monitoring", "ScreenPageFullSetupOptionsItem.Monitoring", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			optionsNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Surface", "ScreenPageFullSetupOptionsItem.Surface", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			optionsNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("PA", "ScreenPageFullSetupOptionsItem.PA", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			optionsNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("DAW", "ScreenPageFullSetupOptionsItem.DAW", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			optionsNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Automation", "ScreenPageFullSetupOptionsItem.Automation", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			setupNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Console Configuration", "ScreenPageFullSetupItem.ConsoleConfiguration", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			setupNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Layer Manager", "ScreenPageFullSetupItem.LayerManager", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			setupNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("I/O Setup", "ScreenPageFullSetupItem.IOSetup", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			setupNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("I/O Management", "ScreenPageFullSetupItem.IOManagement", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			setupNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Path Live Setup", "ScreenPageFullSetupItem.PathLiveSetup", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			// The caption says "Event Management" but the function name ends in "EventManager";
			// the name string is what gets assigned, so it must not be changed to match the
			// caption.
			setupNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Event Management", "ScreenPageFullSetupItem.EventManager", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			// Routing is a submenu holding a Routing page of the same name plus Patch Manager,
			// placed between Event Management and Mix Pass Manager.
			MenuListNode menuListNode = MenuBuilderBase.NavigateBuilder("Routing");
			setupNode.AddChild(menuListNode);
			menuListNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Routing", "ScreenPageFullSetupItem.Routing", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			menuListNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Patch Manager", "ScreenPageFullSetupItem.PatchManager", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			setupNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Mix Pass Manager", "ScreenPageFullSetupItem.MixPass", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			setupNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Showfiles", "ScreenPageFullSetupItem.Showfiles", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			setupNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Presets", "ScreenPageFullSetupItem.Presets", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			this.menuSelectBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Automation", "ScreenPageRootItem.Automation", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			this.menuSelectBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Overview", "ScreenPageRootItem.Overview", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
			this.menuSelectBranch.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Effects", "ScreenPageRootItem.Effects", ScreenPageRegularity, 0, 0, AssignerFunctionLocation.ApplicationMenu, false, null, null, null)));
		}
	}
}
