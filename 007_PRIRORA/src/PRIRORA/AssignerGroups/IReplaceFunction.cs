using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
	/// <summary>
	/// Defines the service for replacing the function in a selection button
	/// </summary>
	public interface  IReplaceFunction
	{
		/// <summary>
		/// Replace the function at the specified index
		/// </summary>
		/// <param name="index">Index in the list of functions</param>
		/// <param name="newId">ID of the new function.</param>
		/// <param name="reapplyFunctions">If true, reapply all the functions, regardless
		/// of whether anything has been altered or not</param>
		void ReplaceFunction(int index, NetworkFunctionId newId, bool reapplyFunctions = true);

		/// <summary>
		/// Replace the whole list of functions with a blank one
		/// </summary>
		void Clear();

		/// <summary>
		/// Rename the function at the specified index
		/// </summary>
		/// <param name="index">Index in the list of functions</param>
		/// <param name="functionLabel">The new name of the function</param>
		void RenameFunction(int index, string functionLabel);
	}
}
