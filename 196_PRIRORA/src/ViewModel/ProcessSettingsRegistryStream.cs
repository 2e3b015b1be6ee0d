/*
 * Lazily builds a "KVM Functions" menu tree with one sub-branch each for users 1 to 3. Each
 * sub-branch holds seven hardkey functions, tied to that user through AssignerRegularity.KVMUser
 * and the user index. Access goes through KvmFunctionsBranch, which builds the tree under a lock
 * on first read and returns the cached root afterwards.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.Routing.ViewModels;
using PRIRORA.UIFramework;

namespace ViewModel;

internal class ProcessSettingsRegistryStream : DriveLayoutRegistryStream
{
	private MenuListNode kvmFunctionsBranch;

	private readonly object syncRoot = new object();

	public MenuListNode KvmFunctionsBranch
	{
		get
		{
			lock (syncRoot)
			{
				if (kvmFunctionsBranch == null)
				{
					BuildKvmFunctionsBranch();
				}
				return kvmFunctionsBranch;
			}
		}
	}

	/// <summary>
	/// The field is assigned before any children are added because the next lines go through the
	/// KvmFunctionsBranch getter. The lock is re-entrant for the same thread and the field is no
	/// longer null, so the getter returns at once instead of recursing.
	/// </summary>
	private void BuildKvmFunctionsBranch()
	{
		kvmFunctionsBranch = DriveLayoutRegistryStream.HideVector("KVM Functions");
		KvmFunctionsBranch.AddChild(CreateUserNode("User 1", AssignerRegularity.KVMUser, 1));
		KvmFunctionsBranch.AddChild(CreateUserNode("User 2", AssignerRegularity.KVMUser, 2));
		KvmFunctionsBranch.AddChild(CreateUserNode("User 3", AssignerRegularity.KVMUser, 3));
	}

	/// <summary>
	/// Each label is prefixed with userName, e.g. "User 2: PC1 to L". The function key is the same
	/// for every user, so only userIndex tells the users apart. The argument after the index is
	/// always 0.
	/// </summary>
	private MenuListNode CreateUserNode(string userName, AssignerRegularity regularity, int userIndex)
	{
		MenuListNode node = DriveLayoutRegistryStream.HideVector(userName);
		node.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(userName + ": PC1 to L", "CallUserPc1ToLeft", regularity, userIndex, 0, AssignerFunctionLocation.Hardkey)));
		node.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(userName + ": PC1 to R", "CallUserPc1ToRight", regularity, userIndex, 0, AssignerFunctionLocation.Hardkey)));
		node.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(userName + ": PC2 to L", "CallUserPc2ToLeft", regularity, userIndex, 0, AssignerFunctionLocation.Hardkey)));
		node.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(userName + ": PC2 to R", "CallUserPc2ToRight", regularity, userIndex, 0, AssignerFunctionLocation.Hardkey)));
		node.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(userName + ": Aux to L", "CallAuxInputToLeft", regularity, userIndex, 0, AssignerFunctionLocation.Hardkey)));
		node.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(userName + ": Aux to R", "CallAuxInputToRight", regularity, userIndex, 0, AssignerFunctionLocation.Hardkey)));
		node.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(userName + ": Ext KB & M to PC1", "CallKeyboardAndMouseToUserPc1", regularity, userIndex, 0, AssignerFunctionLocation.Hardkey)));
		return node;
	}
}
