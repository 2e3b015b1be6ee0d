/*
 * Shared converter that returns the string at the parameter's index from a sequence of strings.
 */
namespace PRIRORA.GUIUtils.Collections
{
	public sealed class SimpleStringElementAtIndexConverter : ElementAtIndexConverter<string>
	{
		protected override string DefaultValue()
		{
			// An out-of-range index gives empty text instead of null.
			return "";
		}

		public static SimpleStringElementAtIndexConverter Instance { get { return s_instance; } }

		private static readonly SimpleStringElementAtIndexConverter s_instance = new SimpleStringElementAtIndexConverter();
	}
}
