using System;
using System.IO;
using PRIRORA.CmdInterp;
using Xunit;

namespace CmdInterp.Tests
{
    /// <summary>Typed lines run through the interpreter loop, as a console or telnet user types them.</summary>
    public class InterpTests
    {
        enum Mode { Off, Fast }

        static readonly CmdLevel Root = Interp.Instance.CurrentLevel;

        static string Type(string lines)
        {
            var output = new StringWriter();
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            Console.SetIn(new StringReader(lines));
            Console.SetOut(output);
            Interp.Instance.SetWriter(output);
            Interp.Instance.CurrentLevel = Root;
            try { Interp.Instance.CmdInterpLoop(null, null); }
            finally { Console.SetIn(oldIn); Console.SetOut(oldOut); }
            return output.ToString();
        }

        [Fact]
        public void TypedLineRunsCommandWithItsArguments()
        {
            string name = null, device = null;
            int count = 0;
            Mode mode = Mode.Off;
            bool verbose = false;
            Interp.Instance.AddCmd(new Cmd("SetGain", "Set a gain", args =>
                {
                    args.GetValueForArgument("name", out name);
                    args.GetInt32ValueForArgument("count", out count);
                    args.GetEnumValueForArgument("mode", out mode);
                    args.GetValueForArgument("device", out device);
                    verbose = args.ArgumentIsPresent("verbose");
                },
                new MandatoryArgument("name", "Channel name"),
                new OptionalArgument("count", "How many"),
                new OptionalArgument("mode", "Mode"),
                new SwitchValueArgument('d', "device", "Device"),
                new SwitchArgument('v', "verbose", "Verbose")));

            Type("sg \"ch 1\" -d \"Stage Box\" -5 fast -v\n");

            Assert.Equal(("ch 1", -5, Mode.Fast, "Stage Box", true), (name, count, mode, device, verbose));
        }

        [Fact]
        public void MissingMandatoryArgumentStopsTheCommand()
        {
            var ran = false;
            Interp.Instance.AddCmd(new Cmd("NeedsArg", "Needs one", args => ran = true,
                new MandatoryArgument("value", "The value")));

            var output = Type("NeedsArg\n");

            Assert.False(ran);
            Assert.Contains("Missing argument value", output);
        }

        [Fact]
        public void UnknownCommandIsReported()
        {
            var output = Type("NoSuchThing 1 2\n");

            Assert.Contains("Unknown command 'NoSuchThing'", output);
        }

        [Fact]
        public void LevelIsEnteredListedAndLeft()
        {
            var runs = 0;
            Interp.Instance.FindOrAddLevel("Mixer", "Mixer commands")
                  .AddCmd(new Cmd("Reset", "Reset the mixer", () => runs++));

            var output = Type("Mixer\nHelp\nReset\nQuit\nMixer Reset\n");

            Assert.Equal(2, runs);
            Assert.Contains("\\Mixer>", output);
            Assert.Contains("Reset the mixer", output);
            Assert.Same(Root, Interp.Instance.CurrentLevel);
        }

        [Fact]
        public void InterpReadsRawTokensForCommands()
        {
            int first = 0;
            bool on = false;
            string rest = null;
            Interp.Instance.AddCmd(new Cmd("Raw", "Reads raw tokens", () =>
            {
                first = Interp.Instance.GetInt();
                on = Interp.Instance.GetBoolean();
                rest = Interp.Instance.RestOfLine();
            }));

            Type("Raw 42 on the rest  of it\n");

            Assert.Equal((42, true, "the rest  of it"), (first, on, rest));
        }
    }
}
