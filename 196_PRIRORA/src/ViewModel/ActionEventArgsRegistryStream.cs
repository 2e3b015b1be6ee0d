/*
 * Builds the KVM Functions menu branch once, on first read of KvmFunctionsBranch, and caches it.
 * The branch holds three user submenus, User 1 to User 3, each from LoadToolbox. Each submenu has
 * seven routing items made by BatchBuildDomain.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.MenuLists;

namespace ViewModel
{
	/// <summary>
	/// Builds the KVM functions drop-down menu branch.
	/// </summary>
	internal sealed class ActionEventArgsRegistryStream : DriveLayoutRegistryStream
	{

		/// <summary>
		/// The KVM functions branch, built on first use.
		/// </summary>
		private MenuListNode reasonToken;

		/// <summary>
		/// Guards the lazy build, so threads that read the branch at the same time share one tree
		/// and it is built only once.
		/// </summary>
		private readonly object queryEnabled = new object();
		/// <summary>
		/// Gets the kvm functions branch.
		/// </summary>
		public MenuListNode KvmFunctionsBranch
		{
			get
			{
				lock ( this.queryEnabled )
				{
					// Holding the lock while building makes other readers wait until the branch is
					// complete.
					if ( this.reasonToken == null ) this.AddMethod();
					return this.reasonToken;
				}
			}
		}

		/// <summary>
		/// Creates a KVM routing menu item.
		/// </summary>
		private FunctionMenuListNode BatchBuildDomain ( AssignerRegularity valuesDisposed, int currentPath, string currentWindow, string parentNames, string value3 )
		{
			// The function name joins source and destination, e.g. "UserPc1" and "Left" give
			// "CallUserPc1ToLeft". The label is passed both first and last.
			return new FunctionMenuListNode( new SoftKeyFunctionMenuItem(
				value3, "Call" + currentWindow + "To" + parentNames, valuesDisposed, currentPath, 0, AssignerFunctionLocation.EncoderContextMenu, false, null, null, value3 ) );
		}

		/// <summary>
		/// Loads the KVM menus.
		/// </summary>
		private MenuListNode LoadToolbox ( string valuesDisposed, AssignerRegularity currentPath, int currentWindow )
		{
			// The profile index from AddMethod (1 to 3) goes to each item as its regular, so User
			// 2's items all target regular 2.
			MenuListNode result = HideVector( valuesDisposed );
			result.AddChild( this.BatchBuildDomain( currentPath, currentWindow, "UserPc1", "Left", valuesDisposed + ": PC1 to L" ) );
			result.AddChild( this.BatchBuildDomain( currentPath, currentWindow, "UserPc1", "Right", valuesDisposed + ": PC1 to R" ) );
			result.AddChild( this.BatchBuildDomain( currentPath, currentWindow, "UserPc2", "Left", valuesDisposed + ": PC2 to L" ) );
			result.AddChild( this.BatchBuildDomain( currentPath, currentWindow, "UserPc2", "Right", valuesDisposed + ": PC2 to R" ) );
			result.AddChild( this.BatchBuildDomain( currentPath, currentWindow, "AuxInput", "Left", valuesDisposed + ": Aux to L" ) );
			result.AddChild( this.BatchBuildDomain( currentPath, currentWindow, "AuxInput", "Right", valuesDisposed + ": Aux to R" ) );
			// Unlike the six items above, the destination here is UserPc1 rather than a side.
			result.AddChild( this.BatchBuildDomain( currentPath, currentWindow, "KeyboardAndMouse", "UserPc1", valuesDisposed + ": Ext KB & M to PC1" ) );
			return result;
		}

		/// <summary>
		/// Adds the menu.
		/// </summary>
		private void AddMethod()
		{
			this.reasonToken = HideVector("KVM Functions");
			// reasonToken must be set on the line above first, because the getter is re-entered
			// here. The Monitor lock is re-entrant on the same thread, and a non-null field stops
			// it from calling AddMethod again, which would recurse forever.
			this.KvmFunctionsBranch.AddChild( this.LoadToolbox( "User 1", AssignerRegularity.WorkstationProfile, 1 ) );
			this.KvmFunctionsBranch.AddChild( this.LoadToolbox( "User 2", AssignerRegularity.WorkstationProfile, 2 ) );
			this.KvmFunctionsBranch.AddChild( this.LoadToolbox( "User 3", AssignerRegularity.WorkstationProfile, 3 ) );
		}

	}
}
