/*
 * Defines a read-only generic pair with value equality, exposed as b1 and b2, plus two obsolete
 * layout classes for XML serialization. Tile maps to an element with ID, Name, Row and Column
 * attributes. Its ID attribute carries the numeric ID as hexadecimal text through HexID, while the
 * ID property itself is skipped. Screen carries only Row and Column.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace RalneRen.Platform
{



    internal sealed class AssemblyDictionaryPluginEventArgs<X, Y>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly X captionSet;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Y urlInitialized;

        [DebuggerHidden]
        public AssemblyDictionaryPluginEventArgs(X captionSet, Y urlInitialized)
        {
            this.captionSet = captionSet;
            this.urlInitialized = urlInitialized;
        }

        public X b1
        {
            get
            {
                return captionSet;
            }
        }

        public Y b2
        {
            get
            {
                return urlInitialized;
            }
        }

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // Matches only another pair with identical type arguments, comparing both fields with
            // their default comparers.
            return value is AssemblyDictionaryPluginEventArgs<X, Y> e &&
                EqualityComparer<X>.Default.Equals(captionSet, e.captionSet) &&
                EqualityComparer<Y>.Default.Equals(urlInitialized, e.urlInitialized);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Same hash scheme as the other tuple types but with its own seed, so equal field
            // values in different tuple classes usually hash differently.
            return (unchecked(332923711 * -1521134295) + EqualityComparer<X>.Default.GetHashCode(captionSet)) * -1521134295 +
                EqualityComparer<Y>.Default.GetHashCode(urlInitialized);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Null fields print as empty text, for example "{ b1 = 3, b2 = }".
            return string.Format(null, "{{ b1 = {0}, b2 = {1} }}", new object[] { captionSet != null ? captionSet.ToString() : null, urlInitialized != null ? urlInitialized.ToString() : null });
        }
    }
}

namespace PRIRORA.RalneRen
{
    using System;

    /// <summary>
    /// Layout for a tile.
    /// </summary>
    [Serializable]
	[Obsolete("This class is deprecated, please use RalneRen.TileConfig instead")]
	public class Tile
	{
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to create instances while
		/// reading.
		/// </summary>
		public Tile() { }
    /// <summary>
    /// Gets or sets id
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
		public int ID { get; set; }

    /// <summary>
    /// Gets or sets hex id
    /// </summary>
    [System.Xml.Serialization.XmlAttribute("ID")]
		public string HexID
		{
			get
			{
				// Uppercase hex with no prefix, for example 255 becomes "FF". A negative ID gives
				// its two's-complement digits, so -1 becomes "FFFFFFFF".
				return ID.ToString("X");
			}
			set
			{
				// HexNumber accepts only hex digits and surrounding whitespace, with no "0x"
				// prefix. "FF" gives 255 and "FFFFFFFF" gives -1, while null or non-hex text
				// throws.
				ID = int.Parse(value, System.Globalization.NumberStyles.HexNumber);
			}
		}

    /// <summary>
    /// Gets or sets name
    /// </summary>
    [System.Xml.Serialization.XmlAttribute]
		public string Name { get; set; }

    /// <summary>
    /// Gets or sets row
    /// </summary>
    [System.Xml.Serialization.XmlAttribute]
		public int Row { get; set; }

    /// <summary>
    /// Gets or sets column
    /// </summary>
    [System.Xml.Serialization.XmlAttribute]
		public int Column { get; set; }
	}

	/// <summary>
	/// Obsolete grid size or position holder written as Row and Column XML attributes.
	/// </summary>
	[Serializable]
	[Obsolete("This class is deprecated, please use RalneRen.ScreenConfig instead")]
	public class Screen
	{
		public Screen() { }
    /// <summary>
    /// Gets or sets row
    /// </summary>
    [System.Xml.Serialization.XmlAttribute]
		public int Row { get; set; }

    /// <summary>
    /// Gets or sets column
    /// </summary>
    [System.Xml.Serialization.XmlAttribute]
		public int Column { get; set; }
	}
}
