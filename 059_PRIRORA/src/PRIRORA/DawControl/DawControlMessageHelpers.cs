/*
 * Maps keypad digits 0–9 and function-key numbers 1–8 to their DawControlMessage values through
 * two fixed lookup tables. A number outside a table triggers an assert, and the method falls back
 * to DawControlMessage.Null.
 */
using System.Collections.Generic;

namespace PRIRORA.DawControl
{

	public
		static
		class
		DawControlMessageHelpers
	{
		static
			readonly
			Dictionary<int, DawControlMessage>
				keypadNumDawControlMessageLookup
				=
				new
					Dictionary<int, DawControlMessage>
					{
						{ 0, DawControlMessage.Kp0 },
						{ 1, DawControlMessage.Kp1 },
						{ 2, DawControlMessage.Kp2 },
						{ 3, DawControlMessage.Kp3 },
						{ 4, DawControlMessage.Kp4 },
						{ 5, DawControlMessage.Kp5 },
						{ 6, DawControlMessage.Kp6 },
						{ 7, DawControlMessage.Kp7 },
						{ 8, DawControlMessage.Kp8 },
						{ 9, DawControlMessage.Kp9 },
					};

		static
			readonly
			Dictionary<int, DawControlMessage>
				functionKeyDawControlMessageLookup
				=
				new
					Dictionary<int, DawControlMessage>
					{
						{ 1, DawControlMessage.F1 },
						{ 2, DawControlMessage.F2 },
						{ 3, DawControlMessage.F3 },
						{ 4, DawControlMessage.F4 },
						{ 5, DawControlMessage.F5 },
						{ 6, DawControlMessage.F6 },
						{ 7, DawControlMessage.F7 },
						{ 8, DawControlMessage.F8 },
					};

		/// <summary>
		/// For example, keyNum 7 returns Kp7. keyNum 10 or -1 is not found, so the assert receives
		/// false and, if it returns, the result is DawControlMessage.Null.
		/// </summary>
		public
			static
			DawControlMessage
				GetKeypadNumDawControlMessage(
					int keyNum)
		{
			DawControlMessage msg;
			
			bool
				isKnown = 
					keypadNumDawControlMessageLookup
						.TryGetValue(
							keyNum,
							out msg);

			UtilsLib
				.PriroraAssert
				.Assert(
					isKnown,
					"DawControlMessageHelpers.GetKeypadNumDawControlMessage given invalid keyNum "
					+ keyNum);

			// Returning Null explicitly, rather than msg, keeps the result independent of the
			// default value TryGetValue leaves in msg on a miss.
			return
				isKnown
					? msg
					: DawControlMessage.Null;
		}

		/// <summary>
		/// Function keys start at 1, so functionKeyNum 0 or 9 is unknown and takes the same
		/// assert-then-Null path, while 8 returns F8.
		/// </summary>
		public
			static
			DawControlMessage
				GetFunctionKeyDawControlMessage(
					int functionKeyNum)
		{
			DawControlMessage msg;

			bool
				isKnown =
					functionKeyDawControlMessageLookup
						.TryGetValue(
							functionKeyNum,
							out msg);

			UtilsLib
				.PriroraAssert
				.Assert(
					isKnown,
					"DawControlMessageHelpers.GetFunctionKeyDawControlMessage given invalid keyNum "
					+ functionKeyNum);

			return
				isKnown
					? msg
					: DawControlMessage.Null;
		}
	}
}
