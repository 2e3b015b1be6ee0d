/*
 * Shortens a string until it fits the width of a TextBlock or TextBox supplied in a multibinding.
 * Convert reads the control, the string and an optional trim flag, picks the control kind from the
 * parameter, and hands the control's width and font to FitTextToWidth. That method measures the
 * text with FormattedText. While the text is too wide, it first tries word abbreviation through
 * StringCompactLibrary and recurses on any result, and otherwise strips vowels and measures again.
 * Inputs that do not qualify are returned unchanged.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media;
using PRIRORA.UtilsLib.Strings;

namespace PRIRORA.GUIUtils {

    public sealed class StringOverflowingTextConverter : IMultiValueConverter {
        public StringOverflowingTextConverter() {
        }

        /// <summary>
        /// Shared single instance, created once.
        /// </summary>
        public static StringOverflowingTextConverter Instance { get; } = new StringOverflowingTextConverter();

        public object Convert(object[] values, Type targetType, object parameter
                              , CultureInfo culture) {

            // Unpack converter arguments
            if (values.Length < 2 || values.Length > 3)
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error,
                                                     0,
                                                     "StringOverflowingTextConverter: incorrect number of input values"
                );
                return DependencyProperty.UnsetValue;
            }

            // The first multibinding argument is the control whose width the text must fit
            // The second multibinding argument is the string to be rendered

            string targetString = values[1] as string;
            // A third value, when present, must be a bool; with only two values the flag defaults
            // to true. It is passed on to RemoveVowels.
            var trimEnds = (values.Length == 3) ? ((bool) values[2]) : true;

            // Shortening happens only when the parameter is a non-empty string naming an
            // OverflowTextFrameworkControl member and the text is non-empty. Otherwise the string
            // is returned as received, possibly null.
            if (parameter is string &&
                !string.IsNullOrEmpty((string)parameter) &&
                !string.IsNullOrEmpty(targetString) &&
                Enum.TryParse(parameter as string, out OverflowTextFrameworkControl fwControl)) {

                switch (fwControl) {
                    case OverflowTextFrameworkControl.TextBlock:
                        var textBlock = values[0] as TextBlock;
                        // Turns off the TextBlock's own trimming so its ellipsis does not cut text
                        // the converter has already shortened.
                        textBlock.TextTrimming = TextTrimming.None;
                        // An explicit Width wins; when Width is unset it is NaN, so the laid-out
                        // ActualWidth is used instead.
                        return FitTextToWidth(
                            targetString,
                            double.IsNaN(textBlock.Width) ? textBlock.ActualWidth : textBlock.Width,
                            textBlock.FontFamily,
                            textBlock.FontStyle,
                            textBlock.FontWeight,
                            textBlock.FontStretch,
                            textBlock.FontSize,
                            trimEnds
                        );
                    case OverflowTextFrameworkControl.TextBox:
                        var textBox = values[0] as TextBox;
                        return FitTextToWidth(
                            targetString,
                            double.IsNaN(textBox.Width) ? textBox.ActualWidth : textBox.Width,
                            textBox.FontFamily,
                            textBox.FontStyle,
                            textBox.FontWeight,
                            textBox.FontStretch,
                            textBox.FontSize,
                            trimEnds
                        );
                    // Other enum members get the text unchanged.
                    default:
                        return targetString;
                }
            }

            return targetString;
        }

        /// <summary>
        /// Returns the first candidate that fits the width. The candidates are the input, then the
        /// result of recursing on AbbreviateWords' output if that call reports success, and
        /// otherwise the input with vowels removed, which is measured on the next pass. A
        /// one-character string is returned even when too wide, and a null or empty RemoveVowels
        /// result is returned as it is.
        /// </summary>
        private static string FitTextToWidth(string targetString, double width,
                                             FontFamily controlFont,
                                             FontStyle controlStyle,
                                             FontWeight controlWeight,
                                             FontStretch controlStretch,
                                             double controlSize,
                                             bool trimEnds) {
            string abbreviatedString = targetString;

            while (true) {
                // Measured at pixelsPerDip 1 in the current culture, left to right; the brush only
                // fills a required argument and does not affect width.
                var tempFormattedText = new FormattedText(targetString,
                                                          CultureInfo.CurrentCulture,
                                                          FlowDirection.LeftToRight,
                                                          new Typeface(controlFont,
                                                                        controlStyle,
                                                                        controlWeight,
                                                                        controlStretch),
                                                          controlSize,
                                                          Brushes.Black,
                                                          new NumberSubstitution(),
                                                          1
                );

                if (tempFormattedText.Width <= width) {
                    return targetString;
                }

                // Keeps the value returned after a break equal to the current candidate.
                abbreviatedString = targetString;

                // quit abbreviation loop
                if(targetString.Length <= 1){
                        // A single character cannot be shortened further, so it is returned even
                        // if it overflows.
                        break;
                }

                var abbreviatedWords = string.Empty;

                // When the words can be abbreviated, the shorter text is measured and shortened
                // afresh by the recursive call, whose result is returned directly.
                if (StringCompactLibrary.AbbreviateWords(abbreviatedString, 
                                                         out abbreviatedWords,
                                                         AbbreviationInvariantCaseEquivalent.FirstLetterOfEachWord)) {
                    return FitTextToWidth(
                        abbreviatedWords, width,
                        controlFont,
                        controlStyle,
                        controlWeight,
                        controlStretch, 
                        controlSize,
                        trimEnds
                    );
                }

                abbreviatedString = StringCompactLibrary.RemoveVowels(targetString, 
                                                                      trimEnds
                                                                      );

                // A null or empty vowel-stripped result ends the loop and is returned as it is.
                if (string.IsNullOrEmpty(abbreviatedString)) {
                    break;
                }

                // The vowel-stripped string becomes the candidate measured on the next pass.
                targetString = abbreviatedString;
            } // Loop

            return abbreviatedString;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter
                                    , CultureInfo culture) {
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error,
                                                 0,
                                                 "StringOverflowingTextConverter: ConvertBack not supported"
            );
            // Returns a one-element array holding UnsetValue after tracing the error.
            return new object[] {DependencyProperty.UnsetValue};
        }
    }
}
