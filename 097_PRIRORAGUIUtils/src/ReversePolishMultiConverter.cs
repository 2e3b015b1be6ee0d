namespace PRIRORA.GUIUtils
{
    using PRIRORA.Severity;

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// A value converter that evaluates a reverse polish notation formula over the supplied values.
    /// </summary>
    public sealed class ReversePolishMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// A new trace source is built per class, while Instance below hands out a new converter on
        /// every read.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ReversePolishMultiConverter));

        /// <summary>
        /// Gets an instance of this maths converter.
        /// </summary>
        public static ReversePolishMultiConverter Instance => new ReversePolishMultiConverter();

        /// <summary>
        /// Converts a set of values by applying the formula specified in the
        /// <paramref name="parameter"/>.
        /// </summary>
        /// <param name="values">The datatypes which are supplied to calculate the value specified
        /// in the <paramref name="parameter"/>.</param>
        /// <param name="targetType">The type of binding target property.</param>
        /// <param name="parameter">The parameter to use for the conversion.
        /// Parameter values match array indexes which correspond to the order of the supplied <paramref name="values"/>.
        /// For example: "[1] [2] /" will take the second and third supplied values and divide the second one by the third.</param>
        /// <param name="culture">The culture to use in the converter. This can be null.</param>
        /// <returns>The <paramref name="values"/> converted, which will either by a number,
        /// or <see cref="System.Windows.DependencyProperty.UnsetValue"/> if the <paramref name="values"/>
        /// couldn't be converted using the <paramref name="parameter"/>.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If any bound value is null or unset the formula is not evaluated, so a half-loaded
            // binding gives the unset value.
            foreach (var v in values)
            {
                if (v == null || v == System.Windows.DependencyProperty.UnsetValue)
                {
                    return System.Windows.DependencyProperty.UnsetValue;
                }
            }

            // Split the formula in the parameter into its tokens
            if (parameter is string stringParameter && stringParameter.Length > 0)
            {
                // A null separator array splits on whitespace, so tokens must be separated by
                // spaces, as in "[0] 2 *".
                string[] rpnTokens = stringParameter.Split(default(char[]), StringSplitOptions.RemoveEmptyEntries);
                Stack<string> rpnEvaluationStack = new Stack<string>();

                try
                {
                    foreach (string token in rpnTokens)
                    {
                        switch (token[0])
                        {
                            case '+':
                                {
                                    // The right operand is popped first; "[0] [1] -" therefore
                                    // computes values[0] minus values[1].
                                    double op2 = double.Parse(rpnEvaluationStack.Pop());
                                    double op1 = double.Parse(rpnEvaluationStack.Pop());

                                    // Results are written with the current culture so that
                                    // double.Parse reads them back the same way.
                                    rpnEvaluationStack.Push((op1 + op2).ToString(CultureInfo.CurrentCulture));
                                    break;
                                }
                            case '-':
                                {
                                    double op2 = double.Parse(rpnEvaluationStack.Pop());
                                    double op1 = double.Parse(rpnEvaluationStack.Pop());

                                    rpnEvaluationStack.Push((op1 - op2).ToString(CultureInfo.CurrentCulture));
                                    break;
                                }
                            case '*':
                                {
                                    double op2 = double.Parse(rpnEvaluationStack.Pop());
                                    double op1 = double.Parse(rpnEvaluationStack.Pop());

                                    rpnEvaluationStack.Push((op1 * op2).ToString(CultureInfo.CurrentCulture));
                                    break;
                                }
                            case '/':
                                {
                                    double op2 = double.Parse(rpnEvaluationStack.Pop());
                                    double op1 = double.Parse(rpnEvaluationStack.Pop());

                                    // Dividing by zero gives infinity rather than an exception.
                                    rpnEvaluationStack.Push((op1 / op2).ToString(CultureInfo.CurrentCulture));
                                    break;
                                }
                            case '[':
                                {
                                    // Get the index of the supplied value to convert and push the value, ignoring '[' ']' chars
                                    rpnEvaluationStack.Push(values[int.Parse(token.Substring(1, token.Length - 2))]?.ToString());
                                    break;
                                }
                            // Literals must start with a digit, so a negative literal such as "-1"
                            // is read as the minus operator.
                            case '0':
                            case '1':
                            case '2':
                            case '3':
                            case '4':
                            case '5':
                            case '6':
                            case '7':
                            case '8':
                            case '9':
                                {
                                    rpnEvaluationStack.Push(token);
                                    break;
                                }
                            default:
                                {
                                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Unrecognised item detected in the RPN formula within parameter: {0}", token);
                                    // An unknown token ends evaluation at once with the unset
                                    // value.
                                    return System.Windows.DependencyProperty.UnsetValue;
                                }
                        }

                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "The top of the stack now contains: {0}", (rpnEvaluationStack.Count > 0 ? rpnEvaluationStack.Peek() : "nothing!"));
                    }

                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Successfully returning value: {0}", (rpnEvaluationStack.Count > 0 ? rpnEvaluationStack.Peek() : "nothing!"));

                    // Only the top of the stack is returned; surplus operands, as in "1 2", are
                    // ignored and 2 is the result.
                    return double.Parse(rpnEvaluationStack.Pop());

                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "An exception was thrown, when thrown the top of the stack was {0}   The exception: {1}", rpnEvaluationStack.Count > 0 ? rpnEvaluationStack.Peek() : "nothing!", e);
                    // An empty stack, a bad index or a value that does not parse all end up here.
                    return System.Windows.DependencyProperty.UnsetValue;
                }
            }
            else
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "The RPN formula that's supposed to be within parameter is empty");
                return System.Windows.DependencyProperty.UnsetValue;
            }
        }


        /// <summary>
        /// This converter is one way, this method is not implemented and the method
        /// always throws a <see cref="NotSupportedException"/>
        /// </summary>
        /// <param name="value">The value to be converted back to what it was.</param>
        /// <param name="targetType">The target type to convert back to.</param>
        /// <param name="parameter">Independent of the converter parameter.</param>
        /// <param name="culture">The culture that should be used - can be null.</param>
        /// <exception cref="NotSupportedException">This converter cannot convert it back</exception>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture) => throw new NotSupportedException("Cannot convert back");
    }
}
