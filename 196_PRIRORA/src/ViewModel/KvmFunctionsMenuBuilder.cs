using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
namespace ViewModel
{
	/// <summary>
	/// Builds the KVM branch of the key-assignment menu: one node per user, each holding the same
	/// seven keyboard, video and mouse switching functions.
	/// </summary>
	internal class KvmFunctionsMenuBuilder : MenuBuilderBase
	{
		/// <summary>
		/// Enum value cast from a bare number; every KVM item is tagged with it, and the user
		/// number is passed alongside it as the instance.
		/// </summary>
		private const AssignerRegularity KvmRegularity = (AssignerRegularity)70;

		private MenuListNode kvmFunctionsBranch;

		private readonly object branchLock = new object();

		public KvmFunctionsMenuBuilder()
		{
		}

		public MenuListNode KvmFunctionsBranch
		{
			get
			{
				lock (this.branchLock)
				{
					bool flag = this.kvmFunctionsBranch == null;
					if (flag)
					{
						// Built on first read under the lock, so concurrent callers share one tree
						// instead of each building their own.
						this.BuildKvmFunctionsBranch();
					}
					return this.kvmFunctionsBranch;
				}
			}
		}

		private void BuildKvmFunctionsBranch()
		{
			this.kvmFunctionsBranch = MenuBuilderBase.NavigateBuilder("KVM Functions");
			// Reads through the property while the lock is already held; this relies on C# locks
			// being re-entrant for the same thread, and the field was set on the line before, so
			// no second build runs.
			this.KvmFunctionsBranch.AddChild(this.BuildUserNode("User 1", KvmRegularity, 1));
			this.KvmFunctionsBranch.AddChild(this.BuildUserNode("User 2", KvmRegularity, 2));
			this.KvmFunctionsBranch.AddChild(this.BuildUserNode("User 3", KvmRegularity, 3));
		}

		/// <summary>
		/// The caption is both the node title and the prefix of every item label, so "User 2"
		/// yields items such as "User 2: PC1 to L".
		/// </summary>
		private MenuListNode BuildUserNode(string caption, AssignerRegularity regularity, int userNumber)
		{
			MenuListNode menuListNode = MenuBuilderBase.NavigateBuilder(caption);
			menuListNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(caption + ": PC1 to L", "CallUserPc1ToLeft", regularity, userNumber, 0, AssignerFunctionLocation.UserAssignmentDialog, false, null, null, null)));
			menuListNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(caption + ": PC1 to R", "CallUserPc1ToRight", regularity, userNumber, 0, AssignerFunctionLocation.UserAssignmentDialog, false, null, null, null)));
			menuListNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(caption + ": PC2 to L", "CallUserPc2ToLeft", regularity, userNumber, 0, AssignerFunctionLocation.UserAssignmentDialog, false, null, null, null)));
			menuListNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(caption + ": PC2 to R", "CallUserPc2ToRight", regularity, userNumber, 0, AssignerFunctionLocation.UserAssignmentDialog, false, null, null, null)));
			menuListNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(caption + ": Aux to L", "CallAuxInputToLeft", regularity, userNumber, 0, AssignerFunctionLocation.UserAssignmentDialog, false, null, null, null)));
			menuListNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(caption + ": Aux to R", "CallAuxInputToRight", regularity, userNumber, 0, AssignerFunctionLocation.UserAssignmentDialog, false, null, null, null)));
			menuListNode.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(caption + ": Ext KB & M to PC1", "CallKeyboardAndMouseToUserPc1", regularity, userNumber, 0, AssignerFunctionLocation.UserAssignmentDialog, false, null, null, null)));
			return menuListNode;
		}
	}
}
