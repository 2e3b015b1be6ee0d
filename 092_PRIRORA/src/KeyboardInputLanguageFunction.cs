/*
 * Holds the keyboard input language as a text value that starts at "en-GB". It is exposed through
 * a "KeyboardInputLanguage" assigner function with legend "KIL", kept in console storage, and not
 * grouped.
 */
using System.Diagnostics;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

public class KeyboardInputLanguageFunction : TextGenericFunction
{
    public KeyboardInputLanguageFunction(AssignerRegularity regularity, int regular, int index) 
        : base(new TextValueEventArgs("en-GB"), false)
    {
        SetFunctions(
            new TextGenericAssignerFunction("KeyboardInputLanguage", regularity, regular, index, new[] { "KIL" }, this),
            new ConsoleStorageGenericStorage(this),
            new NoGenericGrouping(this));
    }

    private static readonly SeverityTraceSource Trace = new SeverityTraceSource("KeyboardInputLanguageFunction");

    /// <summary>
    /// Drives nothing; each update only logs the current value at Information level.
    /// </summary>
    protected override void UpdateHardware()
    {
        Trace.TraceEvent(TraceEventType.Information, 0, "Current Input Language is {0}", CurrentTextValue.ToDisplayString());
    }
}
