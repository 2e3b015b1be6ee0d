/*
 * Shared converter that returns the bool at the parameter's index, and false when the index is out
 * of range.
 */
namespace PRIRORA.GUIUtils.Collections
{
	public sealed class SimpleBoolElementAtIndexConverter : ElementAtIndexConverter<bool>
	{
		public static SimpleBoolElementAtIndexConverter Instance { get { return s_instance; } }

		private static readonly SimpleBoolElementAtIndexConverter s_instance = new SimpleBoolElementAtIndexConverter();
	}
}
