using System;
using System.Linq;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using Xunit;

namespace PRIRORA.IODevice.Memory.Tests
{
    public class WordTests
    {
        private enum Level { Off, Low, Mid, High }

        private static MemoryWindow Window(params ushort[] words) => new MemoryWindow(TestController.Stamp(words), 0, (uint)words.Length);

        // A bit field word in a block: a parameter set reaches its bit at the block's offset, reads
        // back from memory, and a word the device reports sets the parameters.
        [Fact]
        public void BitFieldIsWrittenAndReadThroughTheBlock()
        {
            var controller = new TestController();
            var word = new OneBitPerParameterWord(new TestBlock(controller), 3, "Mute", false);
            var mute2 = (OneBitDeviceParameter)word.DeviceParameters[2];

            Assert.True(mute2.RequestSet(true));
            Assert.Equal(0x0004, controller.Word((int)TestBlock.Offset + 3));
            Assert.True(word.GetParameterValue(2, out var bit) && bit == 1);

            Assert.Equal(1, word.HandleMemoryChanged(Window(0x0101), 3));
            Assert.Equal(0x0101, word.Value);
            Assert.Equal(new[] { 0, 8 }, word.DeviceParameters.Select((p, i) => (bool)p.Value ? i : -1).Where(i => i >= 0));
        }

        // Two bits per parameter: eight fields, each value at its own pair of bits.
        [Fact]
        public void TwoBitsPerParameterPacksEightFields()
        {
            var controller = new TestController();
            var word = new TwoBitsPerParameterWord<Level>(new TestBlock(controller), 0, "Gain", Level.Mid);
            Assert.Equal(8, word.DeviceParameters.Length);
            Assert.Equal(0xAAAA, controller.Word((int)TestBlock.Offset));

            Assert.True(((TwoBitsDeviceParameter<Level>)word.DeviceParameters[1]).RequestSet(Level.High));
            Assert.Equal(0xAAAE, controller.Word((int)TestBlock.Offset));

            word.HandleMemoryChanged(Window(0x0040), 0);
            Assert.Equal(Level.Low, ((TwoBitsDeviceParameter<Level>)word.DeviceParameters[3]).FormattedValue);
            Assert.Equal(Level.Off, ((TwoBitsDeviceParameter<Level>)word.DeviceParameters[1]).FormattedValue);
        }

        // A parameter that refuses the device's value keeps its bit, and the word is written back
        // once with it.
        [Fact]
        public void RefusedDeviceValueIsWrittenBack()
        {
            var controller = new TestController();
            var word = new OneBitPerParameterWord(new TestBlock(controller), 1, "Phantom", false);
            var phantom = (OneBitDeviceParameter)word.DeviceParameters[0];
            phantom.PropagationPolicy = PropagationPolicy.PropagateOnlyAlreadySetValue;
            phantom.RequestSet(true);
            controller.Sent.Clear();

            word.HandleMemoryChanged(Window(0x0002), 1);

            Assert.True(phantom.FormattedValue);
            Assert.Equal(0x0003, word.Value);
            Assert.Equal(0x0003, controller.Sent.Single().Data.Single());
        }

        // A read-only word takes its value from memory and writes nothing.
        [Fact]
        public void ReadOnlyWordReadsMemoryAndRefusesSets()
        {
            var controller = new TestController();
            controller.DeviceWrites(0, (int)TestBlock.Offset + 2, 0x0005);
            var word = new OneBitPerParameterWord(new TestBlock(controller, canWrite: false), 2, "Signal", false, isReadOnly: true);

            Assert.Equal(0x0005, word.Value);
            Assert.True((bool)word.DeviceParameters[2].Value);
            Assert.False(word.SetParameterValue(1, 1));
            Assert.False(((OneBitDeviceParameterBase)word.DeviceParameters[1]).RequestSet(true));
            Assert.Empty(controller.Sent);
        }

        // A locked word puts its fixed value back when the device changes it, and leaves a
        // matching value alone.
        [Fact]
        public void LockedWordCorrectsAChangedValue()
        {
            var controller = new TestController();
            var word = new LockedWord(new TestBlock(controller), 4, 0x00AA);

            word.HandleMemoryChanged(Window(0x00AA), 4);
            Assert.Empty(controller.Sent);

            word.HandleMemoryChanged(Window(0x0001), 4);
            Assert.Equal(((int)TestBlock.Offset + 4, 0x00AA), (controller.Sent.Single().Address, controller.Sent.Single().Data.Single()));
            Assert.Equal(0x00AA, controller.Word((int)TestBlock.Offset + 4));
        }
    }
}
