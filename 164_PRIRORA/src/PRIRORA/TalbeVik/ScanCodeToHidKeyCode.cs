/*
 * Converts key codes between HidKeyboardKeyCode values and two scan code sets, one named pc and
 * one named mac. The static constructor fills two literal forward tables and then inverts each one
 * into a reverse table. All four dictionaries are therefore complete before any of the four lookup
 * methods can run, and after that they are only read. Every lookup is a TryGetValue that reports
 * success through its bool result. The two forward tables cover different keys, so a HID code can
 * convert into one scan code set and fail for the other. Neither table lists LeftGui or RightGui,
 * so those keys fail in every direction.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik
{
	/// <summary>
	/// Holds no state apart from the four static dictionaries. Every member is static, so one set
	/// of tables is shared by all callers in the process.
	/// </summary>
	public static class ScanCodeToHidKeyCode
	{
		#region Construction

		/// <summary>
		/// Runs once, before the first use of any static member. The forward tables must exist
		/// before the reverse loops below can enumerate them. If any Add or initializer entry
		/// throws, the exception leaves the static constructor as a TypeInitializationException,
		/// and every later call into this class fails as well.
		/// </summary>
		static ScanCodeToHidKeyCode()
		{
			// Keys are pc scan codes. RightControl (0x9D), RightAlt (0xB8) and Keypad_Enter (0x9C)
			// sit 0x80 above LeftControl (0x1D), LeftAlt (0x38) and Return_Enter (0x1C). The
			// navigation keys from 0xC7 to 0xD3 likewise sit 0x80 above the keypad keys with the
			// same meaning, for example Home 0xC7 against Keypad_7_And_Home 0x47. Callers must
			// pass codes in this same one-value form. A repeated int key here throws
			// ArgumentException, and a repeated HID value makes the inversion below throw.
			pcScanCodeToHidKeyCode = new Dictionary<int, HidKeyboardKeyCode>
			                   {
				                   {0x1E, HidKeyboardKeyCode.Keyboard_A_And_a},
				                   {0x30, HidKeyboardKeyCode.Keyboard_B_And_b},
				                   {0x2E, HidKeyboardKeyCode.Keyboard_C_And_c},
				                   {0x20, HidKeyboardKeyCode.Keyboard_D_And_d},
				                   {0x12, HidKeyboardKeyCode.Keyboard_E_And_e},
				                   {0x21, HidKeyboardKeyCode.Keyboard_F_And_f},

				                   {0x22, HidKeyboardKeyCode.Keyboard_G_And_g},
				                   {0x23, HidKeyboardKeyCode.Keyboard_H_And_h},
				                   {0x17, HidKeyboardKeyCode.Keyboard_I_And_i},
				                   {0x24, HidKeyboardKeyCode.Keyboard_J_And_j},
				                   {0x25, HidKeyboardKeyCode.Keyboard_K_And_k},
				                   {0x26, HidKeyboardKeyCode.Keyboard_L_And_l},

				                   {0x32, HidKeyboardKeyCode.Keyboard_M_And_m},
				                   {0x31, HidKeyboardKeyCode.Keyboard_N_And_n},
				                   {0x18, HidKeyboardKeyCode.Keyboard_O_And_o},
				                   {0x19, HidKeyboardKeyCode.Keyboard_P_And_p},
				                   {0x10, HidKeyboardKeyCode.Keyboard_Q_And_q},
				                   {0x13, HidKeyboardKeyCode.Keyboard_R_And_r},

				                   {0x1F, HidKeyboardKeyCode.Keyboard_S_And_s},
				                   {0x14, HidKeyboardKeyCode.Keyboard_T_And_t},
				                   {0x16, HidKeyboardKeyCode.Keyboard_U_And_u},
				                   {0x2F, HidKeyboardKeyCode.Keyboard_V_And_v},
				                   {0x11, HidKeyboardKeyCode.Keyboard_W_And_w},
				                   {0x2D, HidKeyboardKeyCode.Keyboard_X_And_x},

				                   {0x15, HidKeyboardKeyCode.Keyboard_Y_And_y},
				                   {0x2C, HidKeyboardKeyCode.Keyboard_Z_And_z},

				                   {0x0B, HidKeyboardKeyCode.Keyboard_0_And_CloseParenthesis},
				                   {0x02, HidKeyboardKeyCode.Keyboard_1_And_Exclamation},
				                   {0x03, HidKeyboardKeyCode.Keyboard_2_And_At},
				                   {0x04, HidKeyboardKeyCode.Keyboard_3_And_Hash},
				                   {0x05, HidKeyboardKeyCode.Keyboard_4_And_Dollar},
				                   {0x06, HidKeyboardKeyCode.Keyboard_5_And_Percent},
				                   {0x07, HidKeyboardKeyCode.Keyboard_6_And_Caret},
				                   {0x08, HidKeyboardKeyCode.Keyboard_7_And_Ampersand},
				                   {0x09, HidKeyboardKeyCode.Keyboard_8_And_Asterisk},
				                   {0x0A, HidKeyboardKeyCode.Keyboard_9_And_OpenParenthesis},
				                   {0x29, HidKeyboardKeyCode.Keyboard_Grave_And_Tilde},
				                   {0x0C, HidKeyboardKeyCode.Keyboard_Hyphen_And_Underscore},
				                   {0x0D, HidKeyboardKeyCode.Keyboard_Equals_And_Plus},
				                   {0x2B, HidKeyboardKeyCode.Keyboard_Backslash_And_Pipe},
				                   {0x0E, HidKeyboardKeyCode.Keyboard_DeleteBackward},
				                   {0x39, HidKeyboardKeyCode.Keyboard_Spacebar},
				                   {0x0F, HidKeyboardKeyCode.Keyboard_Tab},

				                   {0x3A, HidKeyboardKeyCode.Keyboard_CapsLock},
				                   {0x2A, HidKeyboardKeyCode.Keyboard_LeftShift},
				                   {0x1D, HidKeyboardKeyCode.Keyboard_LeftControl},
				                   {0x38, HidKeyboardKeyCode.Keyboard_LeftAlt},
				                   {0x36, HidKeyboardKeyCode.Keyboard_RightShift},
				                   {0x9D, HidKeyboardKeyCode.Keyboard_RightControl},
				                   {0xB8, HidKeyboardKeyCode.Keyboard_RightAlt},

				                   {0x1C, HidKeyboardKeyCode.Keyboard_Return_Enter},
				                   {0x01, HidKeyboardKeyCode.Keyboard_Escape},
				                   {0x3B, HidKeyboardKeyCode.Keyboard_F1},
				                   {0x3C, HidKeyboardKeyCode.Keyboard_F2},
				                   {0x3D, HidKeyboardKeyCode.Keyboard_F3},
				                   {0x3E, HidKeyboardKeyCode.Keyboard_F4},
				                   {0x3F, HidKeyboardKeyCode.Keyboard_F5},
				                   {0x40, HidKeyboardKeyCode.Keyboard_F6},
				                   {0x41, HidKeyboardKeyCode.Keyboard_F7},
				                   {0x42, HidKeyboardKeyCode.Keyboard_F8},
				                   {0x43, HidKeyboardKeyCode.Keyboard_F9},
				                   {0x44, HidKeyboardKeyCode.Keyboard_F10},
				                   {0x57, HidKeyboardKeyCode.Keyboard_F11},
				                   {0x58, HidKeyboardKeyCode.Keyboard_F12},

				                   {0x46, HidKeyboardKeyCode.Keyboard_ScrollLock},
				                   {0x1A, HidKeyboardKeyCode.Keyboard_OpenBracket_And_OpenBrace},

				                   {0xD2, HidKeyboardKeyCode.Keyboard_Insert},
				                   {0xC7, HidKeyboardKeyCode.Keyboard_Home},
				                   {0xC9, HidKeyboardKeyCode.Keyboard_PageUp},
				                   {0xD3, HidKeyboardKeyCode.Keyboard_DeleteForward},
				                   {0xCF, HidKeyboardKeyCode.Keyboard_End},
				                   {0xD1, HidKeyboardKeyCode.Keyboard_PageDown},
				                   {0xC8, HidKeyboardKeyCode.Keyboard_UpArrow},
				                   {0xCB, HidKeyboardKeyCode.Keyboard_LeftArrow},
				                   {0xD0, HidKeyboardKeyCode.Keyboard_DownArrow},
				                   {0xCD, HidKeyboardKeyCode.Keyboard_RightArrow},

				                   {0x45, HidKeyboardKeyCode.Keypad_NumLock_And_Clear},
				                   {0xB5, HidKeyboardKeyCode.Keypad_Slash},
				                   {0x37, HidKeyboardKeyCode.Keypad_Asterisk},
				                   {0x4A, HidKeyboardKeyCode.Keypad_Hyphen},
				                   {0x4E, HidKeyboardKeyCode.Keypad_Plus},
				                   {0x9C, HidKeyboardKeyCode.Keypad_Enter},
				                   {0x53, HidKeyboardKeyCode.Keypad_Decimal_And_SeparatorDEL},
				                   {0x52, HidKeyboardKeyCode.Keypad_0_And_Insert},
				                   {0x4F, HidKeyboardKeyCode.Keypad_1_And_End},
				                   {0x50, HidKeyboardKeyCode.Keypad_2_And_DownArrow},
				                   {0x51, HidKeyboardKeyCode.Keypad_3_And_PageDn},
				                   {0x4B, HidKeyboardKeyCode.Keypad_4_And_LeftArrow},
				                   {0x4C, HidKeyboardKeyCode.Keypad_5},
				                   {0x4D, HidKeyboardKeyCode.Keypad_6_And_RightArrow},
				                   {0x47, HidKeyboardKeyCode.Keypad_7_And_Home},
				                   {0x48, HidKeyboardKeyCode.Keypad_8_And_UpArrow},
				                   {0x49, HidKeyboardKeyCode.Keypad_9_And_PageUp},

				                   {0x1B, HidKeyboardKeyCode.Keyboard_CloseBracket_And_CloseBrace},
				                   {0x27, HidKeyboardKeyCode.Keyboard_Semicolon_And_Colon},
				                   {0x28, HidKeyboardKeyCode.Keyboard_Apostrophe_And_Quotation},
				                   {0x33, HidKeyboardKeyCode.Keyboard_Comma_And_LessThan},
				                   {0x34, HidKeyboardKeyCode.Keyboard_Period_And_GreaterThan},
				                   {0x35, HidKeyboardKeyCode.Keyboard_Slash_And_Question}
			                   };

			// Keys are mac scan codes, and they are not listed in code order. Gaps such as 0x34,
			// 0x36 and 0x37 have no entry, so looking them up returns false. Code 0x00 is a real
			// entry (Keyboard_A_And_a). This table holds HID codes the pc table lacks, such as
			// Keypad_Equals, F13 to F20, Help, the volume keys and International3. Insert and
			// ScrollLock appear only in the pc table.
			macScanCodeToHidKeyCode = new Dictionary<int, HidKeyboardKeyCode>
			                      {
				                      {0x00, HidKeyboardKeyCode.Keyboard_A_And_a},
				                      {0x01, HidKeyboardKeyCode.Keyboard_S_And_s},
				                      {0x02, HidKeyboardKeyCode.Keyboard_D_And_d},
				                      {0x03, HidKeyboardKeyCode.Keyboard_F_And_f},
				                      {0x04, HidKeyboardKeyCode.Keyboard_H_And_h},
				                      {0x05, HidKeyboardKeyCode.Keyboard_G_And_g},

				                      {0x06, HidKeyboardKeyCode.Keyboard_Z_And_z},
				                      {0x07, HidKeyboardKeyCode.Keyboard_X_And_x},
				                      {0x08, HidKeyboardKeyCode.Keyboard_C_And_c},
				                      {0x09, HidKeyboardKeyCode.Keyboard_V_And_v},
				                      {0x0A, HidKeyboardKeyCode.Keyboard_Grave_And_Tilde},
				                      {0x0B, HidKeyboardKeyCode.Keyboard_B_And_b},
				                      {0x0C, HidKeyboardKeyCode.Keyboard_Q_And_q},
				                      {0x0D, HidKeyboardKeyCode.Keyboard_W_And_w},
				                      {0x0E, HidKeyboardKeyCode.Keyboard_E_And_e},
				                      {0x0F, HidKeyboardKeyCode.Keyboard_R_And_r},

				                      {0x10, HidKeyboardKeyCode.Keyboard_Y_And_y},
				                      {0x11, HidKeyboardKeyCode.Keyboard_T_And_t},
				                      {0x12, HidKeyboardKeyCode.Keyboard_1_And_Exclamation},
				                      {0x13, HidKeyboardKeyCode.Keyboard_2_And_At},
				                      {0x14, HidKeyboardKeyCode.Keyboard_3_And_Hash},
				                      {0x15, HidKeyboardKeyCode.Keyboard_4_And_Dollar},

				                      {0x16, HidKeyboardKeyCode.Keyboard_6_And_Caret},
				                      {0x17, HidKeyboardKeyCode.Keyboard_5_And_Percent},
				                      {0x18, HidKeyboardKeyCode.Keyboard_Equals_And_Plus},
				                      {0x19, HidKeyboardKeyCode.Keyboard_9_And_OpenParenthesis},
				                      {0x1A, HidKeyboardKeyCode.Keyboard_7_And_Ampersand},
				                      {0x1B, HidKeyboardKeyCode.Keyboard_Hyphen_And_Underscore},

				                      {0x1C, HidKeyboardKeyCode.Keyboard_8_And_Asterisk},
				                      {0x1D, HidKeyboardKeyCode.Keyboard_0_And_CloseParenthesis},
				                      {0x1E, HidKeyboardKeyCode.Keyboard_CloseBracket_And_CloseBrace},
				                      {0x1F, HidKeyboardKeyCode.Keyboard_O_And_o},
				                      {0x20, HidKeyboardKeyCode.Keyboard_U_And_u},
				                      {0x21, HidKeyboardKeyCode.Keyboard_OpenBracket_And_OpenBrace},

				                      {0x22, HidKeyboardKeyCode.Keyboard_I_And_i},
				                      {0x23, HidKeyboardKeyCode.Keyboard_P_And_p},
				                      {0x24, HidKeyboardKeyCode.Keyboard_Return_Enter},
				                      {0x25, HidKeyboardKeyCode.Keyboard_L_And_l},
				                      {0x26, HidKeyboardKeyCode.Keyboard_J_And_j},
				                      {0x27, HidKeyboardKeyCode.Keyboard_Apostrophe_And_Quotation},

				                      {0x28, HidKeyboardKeyCode.Keyboard_K_And_k},
				                      {0x29, HidKeyboardKeyCode.Keyboard_Semicolon_And_Colon},
				                      {0x2A, HidKeyboardKeyCode.Keyboard_Backslash_And_Pipe},
				                      {0x2B, HidKeyboardKeyCode.Keyboard_Comma_And_LessThan},
				                      {0x2C, HidKeyboardKeyCode.Keyboard_Slash_And_Question},
				                      {0x2D, HidKeyboardKeyCode.Keyboard_N_And_n},

				                      {0x2E, HidKeyboardKeyCode.Keyboard_M_And_m},
				                      {0x2F, HidKeyboardKeyCode.Keyboard_Period_And_GreaterThan},
				                      {0x30, HidKeyboardKeyCode.Keyboard_Tab},
				                      {0x31, HidKeyboardKeyCode.Keyboard_Spacebar},
				                      {0x32, HidKeyboardKeyCode.Keyboard_NonUS_Backslash_And_Pipe},
				                      {0x33, HidKeyboardKeyCode.Keyboard_DeleteBackward},

				                      {0x35, HidKeyboardKeyCode.Keyboard_Escape},
				                      {0x38, HidKeyboardKeyCode.Keyboard_LeftShift},
				                      {0x39, HidKeyboardKeyCode.Keyboard_CapsLock},
				                      {0x3A, HidKeyboardKeyCode.Keyboard_LeftAlt},
				                      {0x3B, HidKeyboardKeyCode.Keyboard_LeftControl},

				                      {0x3C, HidKeyboardKeyCode.Keyboard_RightShift},
				                      {0x3D, HidKeyboardKeyCode.Keyboard_RightAlt},
				                      {0x3E, HidKeyboardKeyCode.Keyboard_RightControl},

				                      {0x41, HidKeyboardKeyCode.Keypad_Decimal_And_SeparatorDEL},
				                      {0x43, HidKeyboardKeyCode.Keypad_Asterisk},
				                      {0x45, HidKeyboardKeyCode.Keypad_Plus},
				                      {0x47, HidKeyboardKeyCode.Keypad_NumLock_And_Clear},
				                      {0x4B, HidKeyboardKeyCode.Keypad_Slash},
				                      {0x4C, HidKeyboardKeyCode.Keypad_Enter},
				                      {0x4E, HidKeyboardKeyCode.Keypad_Hyphen},
				                      {0x51, HidKeyboardKeyCode.Keypad_Equals},

				                      {0x52, HidKeyboardKeyCode.Keypad_0_And_Insert},
				                      {0x53, HidKeyboardKeyCode.Keypad_1_And_End},
				                      {0x54, HidKeyboardKeyCode.Keypad_2_And_DownArrow},
				                      {0x55, HidKeyboardKeyCode.Keypad_3_And_PageDn},
				                      {0x56, HidKeyboardKeyCode.Keypad_4_And_LeftArrow},
				                      {0x57, HidKeyboardKeyCode.Keypad_5},
				                      {0x58, HidKeyboardKeyCode.Keypad_6_And_RightArrow},
				                      {0x59, HidKeyboardKeyCode.Keypad_7_And_Home},
				                      {0x5B, HidKeyboardKeyCode.Keypad_8_And_UpArrow},
				                      {0x5C, HidKeyboardKeyCode.Keypad_9_And_PageUp},

				                      {0x40, HidKeyboardKeyCode.Keyboard_F17},
				                      {0x48, HidKeyboardKeyCode.Keypad_VolumeUp},
				                      {0x49, HidKeyboardKeyCode.Keypad_VolumeDown},
				                      {0x4A, HidKeyboardKeyCode.Keypad_Mute},
				                      {0x4F, HidKeyboardKeyCode.Keyboard_F18},
				                      {0x50, HidKeyboardKeyCode.Keyboard_F19},
				                      {0x5A, HidKeyboardKeyCode.Keyboard_F20},
				                      {0x60, HidKeyboardKeyCode.Keyboard_F5},
				                      {0x61, HidKeyboardKeyCode.Keyboard_F6},
				                      {0x62, HidKeyboardKeyCode.Keyboard_F7},
				                      {0x63, HidKeyboardKeyCode.Keyboard_F3},
				                      {0x64, HidKeyboardKeyCode.Keyboard_F8},
				                      {0x65, HidKeyboardKeyCode.Keyboard_F9},
				                      {0x67, HidKeyboardKeyCode.Keyboard_F11},
				                      {0x69, HidKeyboardKeyCode.Keyboard_F13},
				                      {0x6A, HidKeyboardKeyCode.Keyboard_F16},
				                      {0x6B, HidKeyboardKeyCode.Keyboard_F14},
				                      {0x6D, HidKeyboardKeyCode.Keyboard_F10},
				                      {0x6F, HidKeyboardKeyCode.Keyboard_F12},
				                      {0x71, HidKeyboardKeyCode.Keyboard_F15},
				                      {0x72, HidKeyboardKeyCode.Keyboard_Help},
				                      {0x73, HidKeyboardKeyCode.Keyboard_Home},
				                      {0x74, HidKeyboardKeyCode.Keyboard_PageUp},
				                      {0x75, HidKeyboardKeyCode.Keyboard_DeleteForward},
				                      {0x76, HidKeyboardKeyCode.Keyboard_F4},
				                      {0x77, HidKeyboardKeyCode.Keyboard_End},
				                      {0x78, HidKeyboardKeyCode.Keyboard_F2},
				                      {0x79, HidKeyboardKeyCode.Keyboard_PageDown},
				                      {0x7A, HidKeyboardKeyCode.Keyboard_F1},
				                      {0x7B, HidKeyboardKeyCode.Keyboard_LeftArrow},
				                      {0x7C, HidKeyboardKeyCode.Keyboard_RightArrow},
				                      {0x7D, HidKeyboardKeyCode.Keyboard_DownArrow},
				                      {0x7E, HidKeyboardKeyCode.Keyboard_UpArrow},
				                      {0x5D, HidKeyboardKeyCode.Keyboard_International3},
				                      {0x5F, HidKeyboardKeyCode.Keyboard_International6}
			                      };

			#region HidKeyCode to pcScanCode

			// Inverts the pc table using Add rather than the indexer, so a HID code listed twice
			// throws instead of letting one pc code silently replace another.
			hidKeyCodeToPcScanCode = new Dictionary<HidKeyboardKeyCode, int>();

			// Enumerating the forward dictionary visits each pc code once. The HID value becomes
			// the key and the pc code the value, so the pair 0x1E with Keyboard_A_And_a becomes
			// Keyboard_A_And_a with 0x1E.
			foreach (KeyValuePair<int, HidKeyboardKeyCode> pair in pcScanCodeToHidKeyCode)
			{
				hidKeyCodeToPcScanCode.Add(pair.Value, pair.Key);
			}

			#endregion

			#region HidKeyCode to macScanCode

			// Same inversion for the mac table. For example, Keyboard_A_And_a maps back to 0x00
			// and Keyboard_UpArrow to 0x7E.
			hidKeyCodeToMacScanCode = new Dictionary<HidKeyboardKeyCode, int>();

			// Relies on macScanCodeToHidKeyCode being assigned above. Reordering these blocks
			// would enumerate a null field and throw inside the static constructor.
			foreach (KeyValuePair<int, HidKeyboardKeyCode> pair in macScanCodeToHidKeyCode)
			{
				hidKeyCodeToMacScanCode.Add(pair.Value, pair.Key);
			}

			#endregion
		}

		    #endregion

		    #region Implementation

		/// <summary>
		/// Looks up the inverted pc table. It returns false for HID codes that appear only in the
		/// mac table, such as Keyboard_F13 or Keypad_Equals. TryGetValue then leaves pcScanCode at
		/// 0.
		/// </summary>
		public static bool GetPcScanCodeFromHidKeyCode(HidKeyboardKeyCode hidKeyboardKeyCode,
		                                               out int pcScanCode)
		{
			return hidKeyCodeToPcScanCode.TryGetValue(hidKeyboardKeyCode, out pcScanCode);
		}

		/// <summary>
		/// Looks up the inverted mac table. On a miss, macScanCode is 0, which is also the code
		/// Keyboard_A_And_a converts to, so only the bool result distinguishes a miss from the A
		/// key. Keyboard_Insert, for example, returns false with 0.
		/// </summary>
		public static bool GetMacScanCodeFromHidKeyCode(HidKeyboardKeyCode hidKeyboardKeyCode,
		                                                out int macScanCode)
		{
			return hidKeyCodeToMacScanCode.TryGetValue(hidKeyboardKeyCode, out macScanCode);
		}

		/// <summary>
		/// Any int not in the pc table returns false, including negative values and 0x00. For
		/// example, 0x1E gives Keyboard_A_And_a with true, and 0x58 gives Keyboard_F12.
		/// </summary>
		public static bool GetHidKeyCodeFromPcScanCode(int pcScanCode, out HidKeyboardKeyCode hidKeyboardKeyCode)
		{
			if (pcScanCodeToHidKeyCode.TryGetValue(pcScanCode, out hidKeyboardKeyCode))
			{
				return true;
			}
			else
			{
				// On a miss the out value is 0 cast to the enum, so callers should test the bool
				// rather than compare the out value with a particular key code.
				hidKeyboardKeyCode = 0;
				return false;
			}
		}

		/// <summary>
		/// Mac counterpart of the pc lookup. Here 0x00 is a valid input that yields
		/// Keyboard_A_And_a, 0x24 gives Keyboard_Return_Enter, and unlisted codes such as 0x34
		/// return false.
		/// </summary>
		public static bool GetHidKeyCodeFromMacScanCode(int macScanCode, out HidKeyboardKeyCode hidKeyboardKeyCode)
		{
			if (macScanCodeToHidKeyCode.TryGetValue(macScanCode, out hidKeyboardKeyCode))
			{
				return true;
			}
			else
			{
				// Same zero result on a miss as the pc lookup, so the returned bool is the only
				// reliable signal.
				hidKeyboardKeyCode = 0;
				return false;
			}
		}

		#endregion

		#region Attributes

		/// <summary>
		/// Reverse tables, filled only by inverting the forward tables in the static constructor.
		/// If construction succeeded, each holds as many entries as its forward table, because Add
		/// throws on any repeated HID code.
		/// </summary>
		private static readonly Dictionary<HidKeyboardKeyCode, int> hidKeyCodeToPcScanCode;
		private static readonly Dictionary<HidKeyboardKeyCode, int> hidKeyCodeToMacScanCode;

		/// <summary>
		/// Forward tables taken from the literal initializers. The readonly fields are assigned
		/// once in the static constructor and are only read by the lookup methods afterwards.
		/// </summary>
		private static readonly Dictionary<int, HidKeyboardKeyCode> pcScanCodeToHidKeyCode;
		private static readonly Dictionary<int, HidKeyboardKeyCode> macScanCodeToHidKeyCode;

		#endregion
	}
}
