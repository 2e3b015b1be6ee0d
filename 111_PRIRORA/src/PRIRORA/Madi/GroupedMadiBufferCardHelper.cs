using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.Madi
{
	/// <summary>
	/// Helper for Grouped card driver 
	/// </summary>
	public class GroupedMadiBufferCardHelper
	{
		/// <summary>
		/// Each grouped card has 8 ports, hence 2 MADI cards per grouped card.
		/// </summary>
		public const int MadiCardsPerGroup = 2;

		/// <summary>
		/// Gets the V3 card number for a given MADI card
		/// </summary>
		/// <param name="cardRegular">Index of the MADI card.</param>
		/// <returns></returns>
		public static int PerMadiCardToGroupCardNumber( int cardRegular )
		{
			PriroraAssert.Assert( AssignerRegularityHelper.IsRegularValid( AssignerRegularity.BulkIO, cardRegular ),
				string.Format( "AssignerRegularity.BulkIO.RegularIsValid({0})", cardRegular ) );

			// Card regulars 1 and 2 give group 1, 3 and 4 give group 2, e.g. (3 + 1) / 2 = 2.
			return ( cardRegular + 1 ) / MadiCardsPerGroup;
		}

		/// <summary>
		/// Gets the name of the host.
		/// </summary>
		/// <param name="madiCardRegular">The MADI card Regular.</param>
		/// <returns></returns>
		public static string GetHostName( int madiCardRegular )
		{
			// Only group numbers 1 and 2 get a letter; anything else gives an empty name, so a
			// caller adds no prefix.
			switch ( madiCardRegular )
			{
				case 1: return "A";
				case 2: return "B";
				default: return string.Empty;
			}
		}

		/// <summary>
		/// Gets the index of the grouped port.
		/// </summary>
		/// <param name="cardIndex">Index of the card.</param>
		/// <param name="portIndex">Index of the port.</param>
		/// <returns>Port index in the group</returns>
		public static int GetGroupedPortIndex( int cardIndex, int portIndex )
		{
			// Ports are paired
			return ( cardIndex + 1 ) % MadiCardsPerGroup == 0 ? 
				portIndex + 4 :
				portIndex;
		}
    }
}
