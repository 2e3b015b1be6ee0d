/*
 * Translates keyboard modifier state in both directions between an int of Juce modifier bit flags
 * (1 shift, 2 ctrl, 4 alt, 8 command) and the HidKeyboardModifierKeys flags enum, testing one bit
 * at a time.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik
{
	public static class JuceModifierKeysToUsbHidModifierKeys
	{
		private const int JuceShiftModifier = 1;
		private const int JuceCtrlModifier = 2;
		private const int JuceAltModifier = 4;
		private const int JuceCommandModifier = 8;

		/// <summary>
		/// Each set Juce bit turns on only the left-hand HID modifier, and any bit other than 1, 2,
		/// 4 and 8 is ignored. For example, 5 (shift and alt) gives LeftShiftModifier |
		/// LeftAltModifier, and 0 gives no modifiers.
		/// </summary>
		public static HidKeyboardModifierKeys GetUsbHidModifiersFromJuceModifiers(int juceModifiers)
		{
			HidKeyboardModifierKeys hidKeyboardModifiers = 0;
			if ((juceModifiers & JuceShiftModifier) != 0)
				hidKeyboardModifiers |= HidKeyboardModifierKeys.LeftShiftModifier;
			if ((juceModifiers & JuceCtrlModifier) != 0)
				hidKeyboardModifiers |= HidKeyboardModifierKeys.LeftControlModifier;
			if ((juceModifiers & JuceAltModifier) != 0)
				hidKeyboardModifiers |= HidKeyboardModifierKeys.LeftAltModifier;
			if ((juceModifiers & JuceCommandModifier) != 0)
				hidKeyboardModifiers |= HidKeyboardModifierKeys.LeftGuiModifier;
			return hidKeyboardModifiers;
		}

		/// <summary>
		/// Left and right variants fold into one Juce bit. RightShiftModifier yields 1, and
		/// converting that back gives LeftShiftModifier rather than the original side.
		/// </summary>
		public static int GetJuceModifiersFromUsbHidModifiers(HidKeyboardModifierKeys hidKeyboardModifiers)
		{
			int juceModifiers = 0;
			if ((hidKeyboardModifiers & HidKeyboardModifierKeys.LeftShiftModifier) != 0 |
			    (hidKeyboardModifiers & HidKeyboardModifierKeys.RightShiftModifier) != 0)
				juceModifiers |= JuceShiftModifier;
			if ((hidKeyboardModifiers & HidKeyboardModifierKeys.LeftControlModifier) != 0 |
			    (hidKeyboardModifiers & HidKeyboardModifierKeys.RightControlModifier) != 0)
				juceModifiers |= JuceCtrlModifier;
			if ((hidKeyboardModifiers & HidKeyboardModifierKeys.LeftAltModifier) != 0 |
			    (hidKeyboardModifiers & HidKeyboardModifierKeys.RightAltModifier) != 0)
				juceModifiers |= JuceAltModifier;
			if ((hidKeyboardModifiers & HidKeyboardModifierKeys.LeftGuiModifier) != 0 |
			    (hidKeyboardModifiers & HidKeyboardModifierKeys.RightGuiModifier) != 0)
				juceModifiers |= JuceCommandModifier;
			return juceModifiers;
		}
	}
}
