using System;
using System.Collections.Generic;
using PRIRORA.IONet;
using Xunit;

namespace PRIRORA.IODevice.Memory.Tests
{
    public class BlockTests
    {
        private sealed class Channel : INameable
        {
            private string name = "";
            public string Name
            {
                get => name;
                set { if (name == value) return; var old = name; name = value; NameChanged?.Invoke(this, new NameChangedEventArgs(old, value)); }
            }
            public event EventHandler<NameChangedEventArgs> NameChanged;
        }

        // A name is written to memory when it changes, and the change is announced.
        [Fact]
        public void NameIsWrittenToMemory()
        {
            var block = new TestBlock(new TestController());
            var channel = new Channel { Name = "Gtr" };
            var names = new List<string>();
            var nameString = new NameStringInMemory(block, 8, 4);
            nameString.ValueUpdated += (s, e) => names.Add(e.Value);

            nameString.NameableObject = channel;
            channel.Name = "Vox";

            Assert.Equal("Vox", block.ReaderWriter.ReadMemoryAsString(8, 4));
            Assert.Equal(new[] { "Gtr", "Vox" }, names);
        }

        // On a read-only block the name follows memory, and a rename from outside is undone.
        [Fact]
        public void ReadOnlyNameFollowsMemory()
        {
            var controller = new TestController();
            var channel = new Channel();
            var nameString = new NameStringInMemory(new TestBlock(controller, canWrite: false), 0, 2) { NameableObject = channel };

            nameString.HandleMemoryChanged(new MemoryWindow(TestController.Stamp('D', 'I'), 0, 2), 0);
            Assert.Equal("DI", channel.Name);

            channel.Name = "Other";
            Assert.Equal("DI", channel.Name);
            Assert.Empty(controller.Sent);
        }

        // A read-only name already in memory is the one a newly attached name takes.
        [Fact]
        public void ReadOnlyNameStartsFromMemory()
        {
            var controller = new TestController();
            controller.DeviceWrites(0, (int)TestBlock.Offset, 'D', 'I');
            var channel = new Channel { Name = "Gtr" };

            new NameStringInMemory(new TestBlock(controller, canWrite: false), 0, 2) { NameableObject = channel };

            Assert.Equal("DI", channel.Name);
        }

        // String styles: Pad with Right puts the zeros first, Truncate cuts a long string,
        // NoTruncate refuses it, and reading stops at the first zero word.
        [Fact]
        public void StringStylesShapeTheWords()
        {
            var rw = new TestBlock(new TestController()).ReaderWriter;

            Assert.True(rw.ConvertStringToWords("AB", 4, StringWriteStyles.Pad | StringWriteStyles.Right, out var padded));
            Assert.Equal(new ushort[] { 0, 0, 'A', 'B' }, padded);
            Assert.True(rw.ConvertStringToWords("ABCDE", 2, StringWriteStyles.Truncate, out var cut));
            Assert.Equal(new ushort[] { 'A', 'B' }, cut);
            Assert.False(rw.ConvertStringToWords("ABCDE", 2, StringWriteStyles.NoTruncate, out _));
            Assert.Equal("A", rw.ConvertWordsToString(new ushort[] { 'A', 0, 'B' }));
        }

        // Reads and writes stay inside the block; an address past its end is refused.
        [Fact]
        public void ReaderWriterKeepsToTheBlock()
        {
            var controller = new TestController();
            var rw = new TestBlock(controller).ReaderWriter;

            Assert.Throws<ArgumentException>(() => rw.GetStampedWords(30, 4));
            Assert.Throws<ArgumentException>(() => rw.WriteMemory(31, new ushort[] { 1, 2 }));
            Assert.Empty(controller.Sent);
        }

        // The controller refuses an unknown chain element or a block past its memory; a listener
        // gets every element's memory when it is set, then each change.
        [Fact]
        public void ControllerChecksAndNotifies()
        {
            var controller = new TestController(daisyChainCount: 2);
            Assert.Throws<ArgumentException>(() => controller.SetMemory(2, 0, new ushort[] { 1 }));
            Assert.Throws<ArgumentException>(() => controller.SetMemory(0, MemoryController.MemorySize - 1, new ushort[] { 1, 2 }));
            Assert.Empty(controller.Sent);

            var listener = new Listener();
            controller.SetListener(listener);
            controller.SetMemory(1, 7, new ushort[] { 9 });

            Assert.Equal(new[] { (0, 0, MemoryController.MemorySize), (1, 0, MemoryController.MemorySize), (1, 7, 1) }, listener.Calls);
            Assert.Equal(9, controller.GetMemory(1, 7, 1)[0].GetWord());
        }

        private sealed class Listener : MemoryController.IListener
        {
            public readonly List<(int, int, int)> Calls = new List<(int, int, int)>();
            public void MemoryChangeHandler(int daisyChainIndex, int address, int count, uint[] changedMemory)
                => Calls.Add((daisyChainIndex, address, count));
        }

        // A window hands out at most what is left, then nothing.
        [Fact]
        public void WindowTakesWhatIsLeft()
        {
            var window = new MemoryWindow(new uint[] { 1, 2, 3, 4 }, 1, 3);

            Assert.Equal(3u, window.Take(5, out var taken));
            Assert.Equal(new uint[] { 2, 3, 4 }, taken);
            Assert.Equal(0u, window.Take(1, out var none));
            Assert.Null(none);
            Assert.Throws<InvalidOperationException>(() => window.GetCurrent());
        }
    }
}
