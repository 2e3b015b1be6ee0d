/*
 * Abstract base for IRepresentsNameValue whose long name, short name and format component all
 * return string.Empty.
 */
using PRIRORA.DisplayUtils.DisplayStrings;

namespace DisplayUtils
{
	internal abstract class EmptyNameValueBase : IRepresentsNameValue
	{
		protected EmptyNameValueBase()
		{
		}

		public string LongName => string.Empty;

		public string ShortName => string.Empty;

		public string FormatComponent => string.Empty;
	}
}
