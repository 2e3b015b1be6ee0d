/*
 * Describes limits on strings: an optional character limit and a set of forbidden substrings;
 * Default has no limit and forbids nothing.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.IODevice
{
	public class StringFormatSpecifier
	{
		private readonly ushort? m_characterLimit;
        private StringFormatSpecifier(ushort? characterLimit=  null)
		{
			m_characterLimit=characterLimit;
		}

		public static readonly StringFormatSpecifier Default=new StringFormatSpecifier();

        public bool HasCharacterLimit { get { return m_characterLimit.HasValue; } }
        /// <summary>
        /// Try-style read: yields true and the limit when one is set, otherwise false with
        /// characterLimit set to 0.
        /// </summary>
        public bool GetCharacterLimit(out ushort characterLimit)
		{
			if(m_characterLimit.HasValue)
			{
				characterLimit=m_characterLimit.Value;
				return true;
			}
			characterLimit=0;
			return false;
		}

		public virtual IEnumerable<string> ForbiddenSubStrings
		{
			get
			{
				return Enumerable.Empty<string>();
			}
		}
	}
}
