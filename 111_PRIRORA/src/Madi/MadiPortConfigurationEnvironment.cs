using System.Text;
using PRIRORA.BulkIO;
using PRIRORA.Madi;
using PRIRORA.NetworkTypes;

namespace Madi
{
    /// <summary>
    /// MADI configuration environment for V4 and V3 DSP card.
    /// Composes user interface labels for:
    ///  - (if grouping is requested) The group of four MADI buffer cards (e.g. "A Port 1" - "A Port 8")
    ///  - (if grouping is not requested) The local MADI buffer card (e.g. "Port 1" - "Port 4").
    /// </summary>
    class MadiPortConfigurationEnvironment : IMadiPortEnvironment
    {
        public MadiPortConfigurationEnvironment()
        {
        }


        /// <summary>
        /// Ungrouped gives e.g. "B Port 3", or "Port 3" with no host name; grouped gives a letter
        /// from the card's group and a port number from 1 to 8.
        /// </summary>
        public string GetPortName( int indexOnHost, string hostName, bool grouped, int hostGroupedIndex )
        {
            var builder = new StringBuilder();

            if ( !grouped )
            {
                if ( !string.IsNullOrEmpty( hostName ) )
                {
                    builder.Append( hostName ).Append( " " );
                }

                builder.Append( "Port " ).Append( indexOnHost + 1 );
            }
            else
            {
                // Get the A portion of A Port B
                var aPortNameCharacter = GroupedMadiBufferCardHelper.GetHostName(
                    GroupedMadiBufferCardHelper.PerMadiCardToGroupCardNumber(
                        AssignerRegularityHelper.ToRegular( AssignerRegularity.BulkIO, hostGroupedIndex ) ) );

                // Start the numbering at A
                if ( !string.IsNullOrEmpty( aPortNameCharacter ) )
                {
                    builder.Append( aPortNameCharacter ).Append( " " );
                }

                builder.Append( "Port " );

                // Get the B portion of A Port B
                var hostIndex = GroupedMadiBufferCardHelper.GetGroupedPortIndex( hostGroupedIndex, indexOnHost );
                // Port numbers shown to users start at 1, while the index starts at 0.
                builder.Append( hostIndex + 1 );
            }

            return builder.ToString();
        }
    }
}
