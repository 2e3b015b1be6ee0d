using System;
using System.Text;

namespace PRIRORA.NetworkTypes.MeterBridgeConfig
{
    /// <summary>
    /// A struct representing the column and row span for a given meter slot in the Meter Bridge Configurator side panel <br/>
    /// This information is sent from the NetworkCore to Logiquarter3 which then looks up the available sizes for the
    /// given FxRack type and sends a message.
    /// </summary>
    public struct SpanDisplayItem : IEquatable<SpanDisplayItem>
    {
        /// <summary>
        /// Default Column Span for a meter module
        /// </summary>
        public const int DefaultColumnSpan = 1;

        /// <summary>
        /// Default Row Span for a meter module
        /// </summary>
        public const int DefaultRowSpan = 1;

        /// <summary>
        /// Constructs <c>SpanDisplayItem</c>
        /// </summary>
        /// <param name="columnSpan">Column span of a given meter module</param>
        /// <param name="rowSpan">Row span of a given meter module</param>
        public SpanDisplayItem(int columnSpan = DefaultColumnSpan, int rowSpan = DefaultRowSpan)
        {
            // Arguments are column span then row span, the reverse of the row-first order in the
            // slot config constructors. default(SpanDisplayItem) skips this constructor and gives
            // 0 x 0, not the 1 x 1 Default.
            ColumnSpan = columnSpan;
            RowSpan = rowSpan;
        }

        /// <summary>
        /// Created a new instance of <c>SpanDisplayItem</c> at a 1:1 configuration
        /// </summary>
        public static SpanDisplayItem Default { get; } = new SpanDisplayItem(DefaultColumnSpan, DefaultRowSpan);

        /// <summary>
        /// Meter module column span
        /// </summary>
        public int ColumnSpan { get; }

        /// <summary>
        /// Meter module row span
        /// </summary>
        public int RowSpan { get; }

        /// <inheritdoc/>
        public override string ToString()
        {
            var builder = new StringBuilder();
            // Column span comes first, so new SpanDisplayItem(columnSpan: 4, rowSpan: 2) prints "4
            // x 2".
            return builder.Append(ColumnSpan).Append(" x ").Append(RowSpan).ToString();
        }

        /// <inheritdoc/>
        public static bool operator ==(SpanDisplayItem left, SpanDisplayItem right) => left.Equals(right);

        /// <inheritdoc/>
        public static bool operator !=(SpanDisplayItem left, SpanDisplayItem right) => !(left == right);

        /// <inheritdoc/>
        public bool Equals(SpanDisplayItem other)
        {
            // Value equality on both spans is what List.Contains relies on in Helpers, so 2 x 4
            // and 4 x 2 count as different sizes.
            return other.ColumnSpan == ColumnSpan && other.RowSpan == RowSpan;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            return obj is SpanDisplayItem spanDisplayItem && Equals(spanDisplayItem);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // ReSharper disable NonReadonlyMemberInGetHashCode
            unchecked
            {
                // Unchecked arithmetic wraps instead of throwing on overflow. Only the two spans
                // are mixed in, in a fixed order, so equal items always hash equally.
                var hashCode = -1321314166;
                hashCode = (hashCode * -1521134295) + ColumnSpan.GetHashCode();
                hashCode = (hashCode * -1521134295) + RowSpan.GetHashCode();
                return hashCode;
            }
            // ReSharper restore NonReadonlyMemberInGetHashCode
        }
    }
}
