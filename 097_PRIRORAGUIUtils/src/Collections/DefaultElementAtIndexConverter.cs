/*
 * Shared converter instance that returns the element at the parameter's index as a plain object.
 */
namespace PRIRORA.GUIUtils.Collections
{
	public sealed class DefaultElementAtIndexConverter : ElementAtIndexConverter<object>
	{
		public static DefaultElementAtIndexConverter Instance { get; } = new DefaultElementAtIndexConverter();
	}
}
