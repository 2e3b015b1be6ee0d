/*
 * Defines the SendMessage console command, which sends one test TSL UMD packet through
 * MockUdpServer. Its callback reads the three mandatory arguments in order (screen id, text,
 * display index) and stops with a printed note at the first one that cannot be read. It then reads
 * the optional UTF-16 flag and passes all four values on. The returned byte count is reported, and
 * zero is taken as a failed send.
 */
using System;
using PRIRORA.CmdInterp;

namespace PRIRORA.TslUmd.Diagnostics
{
    internal sealed class SendMessageCommand
    {
        /// <summary>
        /// Each name is both the argument label given to the interpreter and the key used to look
        /// the value up in the callback, so the two uses must stay identical.
        /// </summary>
        private const string ScreenIdArgumentName = "Screen Id";
        private const string TextArgumentName = "Text";
        private const string DisplayIndexArgumentName = "Display Index";
        private const string Utf16ArgumentName = "UsingUtf16";

        internal SendMessageCommand()
        {
            Cmd = new Cmd(
                "SendMessage",
                @"Send TSL UMD message.",
                Callback,
                new MandatoryArgument(ScreenIdArgumentName, "Screen Id to send display messages to."),
                new MandatoryArgument(TextArgumentName, "Text of the display message."),
                new MandatoryArgument(DisplayIndexArgumentName, "Index of the display message."),
                new OptionalArgument(Utf16ArgumentName, "Using Unicode UTF-16LE text encoding instead of ASCII."));
        }

        internal CmdBase Cmd { get; }

        private void Callback(UserArgumentValues args)
        {
            try
            {
                if (!args.GetUshortValueForArgument(ScreenIdArgumentName, out var screenId))
                {
                    Console.WriteLine(@"Screen Id value was not sufficient.");
                    return;
                }

                if (!args.GetValueForArgument(TextArgumentName, out string text))
                {
                    Console.WriteLine(@"Text value was not sufficient.");
                    return;
                }

                if (!args.GetUshortValueForArgument(DisplayIndexArgumentName,
                    out var displayIndex))
                {
                    Console.WriteLine(@"Display Index value was not sufficient.");
                    return;
                }

                // The flag is optional, so the result of this lookup is not checked and the send
                // goes ahead either way.
                args.GetBoolValueForArgument(Utf16ArgumentName, out var useUtf16);

                var numberOfBytesSent = MockUdpServer.SendMessage(screenId, displayIndex, useUtf16, text);
                // Zero bytes is the only failure signal checked here; an exception thrown by the
                // send is reported by the catch below.
                if (numberOfBytesSent == 0)
                {
                    Console.WriteLine(@"Unable to send message.");
                    return;
                }
                Console.WriteLine($@"SendMessage sent text '{text}' in TSL UMD packet with {numberOfBytesSent} bytes.");
            }
            catch (Exception e)
            {
                Console.WriteLine($@"Encountered an error sending a message: {e.Message}");
            }
        }
    }
}
