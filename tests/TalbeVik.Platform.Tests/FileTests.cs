using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PRIRORA.TalbeVik.Platform.FileSystem;
using Xunit;

namespace TalbeVik.Platform.Tests
{
    /// <summary>Archives (show files and presets are zips with notes), CSV files and file name extensions.</summary>
    public class FileTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "TalbeVikPlatformTests_" + Guid.NewGuid().ToString("N"));
        readonly Archiver archiver = new Archiver();

        public FileTests() { Directory.CreateDirectory(root); }

        public void Dispose() { Directory.Delete(root, true); }

        string Folder(string name, params (string path, string text)[] files)
        {
            var dir = Path.Combine(root, name);
            Directory.CreateDirectory(dir);
            foreach (var (path, text) in files)
            {
                var full = Path.Combine(dir, path);
                Directory.CreateDirectory(Path.GetDirectoryName(full));
                File.WriteAllText(full, text);
            }
            return dir;
        }

        [Fact]
        public void FolderZippedWithNotesUnzipsToTheSameFiles()
        {
            var source = Folder("show", ("show.cfg", "paths=48"), (Path.Combine("presets", "eq.xml"), "<eq/>"));
            var zip = Path.Combine(root, "show.zip");

            archiver.Zip(zip, source, "Sunday service");
            archiver.UnZip(zip, Path.Combine(root, "out"));

            Assert.Equal("Sunday service", archiver.GetComment(zip));
            Assert.True(archiver.ZipEntryExists(zip, "presets/eq.xml"));
            Assert.Equal("paths=48", File.ReadAllText(Path.Combine(root, "out", "show.cfg")));
            Assert.Equal("<eq/>", File.ReadAllText(Path.Combine(root, "out", "presets", "eq.xml")));

            archiver.SetComment(zip, "Monday");
            Assert.Equal("Monday", archiver.GetComment(zip));
        }

        [Fact]
        public void EntryWrittenThroughAStreamReadsBackAndMissingNamesAreSkipped()
        {
            var zip = Path.Combine(root, "preset.zip");
            archiver.Zip(zip, Folder("preset", ("a.txt", "a")));

            archiver.WriteZipEntryViaStream(zip, "settings.bin", new MemoryStream(Encoding.UTF8.GetBytes("gain=-3")));
            var read = new MemoryStream();
            archiver.ReadZipEntryToStream(zip, "settings.bin", read);
            var found = archiver.TryGetZipEntryStreamDatas(zip, new[] { "nothing.bin", "a.txt" }).ToList();

            Assert.Equal("gain=-3", Encoding.UTF8.GetString(read.ToArray()));
            Assert.Equal("a.txt", Assert.Single(found).ZipEntryPathName);
            Assert.Equal("a", new StreamReader(found[0].ZipEntryStream).ReadToEnd());
        }

        [Fact]
        public void EmptyFolderMissingArchiveOrEntryIsRefused()
        {
            var zip = Path.Combine(root, "x.zip");
            Assert.ThrowsAny<FileOpException>(() => archiver.Zip(zip, Folder("empty")));
            Assert.False(File.Exists(zip));
            Assert.ThrowsAny<FileOpException>(() => archiver.ZipEntryExists(zip, "a.txt"));

            archiver.Zip(zip, Folder("one", ("a.txt", "a")));
            Assert.ThrowsAny<FileOpException>(() => archiver.ReadZipEntryToStream(zip, "b.txt", new MemoryStream()));
            Assert.Equal("", archiver.GetComment(Path.Combine(root, "none.zip")));
        }

        [Fact]
        public void CsvCellsWithDelimitersQuotesAndLineBreaksReadBackWhole()
        {
            var path = Path.Combine(root, "names.csv");
            var rows = new List<string[]> { new[] { "Ch", "Name" }, new[] { "1", "Vox, lead" }, new[] { "2", "say \"hi\"\r\nnow" } };
            using (var writer = new CsvDataWriter(path, true))
            {
                rows.ForEach(writer.WriteRowData);
            }

            var data = new CsvDataReader(path).ReadDataFromFile();

            Assert.Equal(rows, data.Data);
            Assert.Null(new CsvDataReader(Path.Combine(root, "missing.csv")).ReadDataFromFile());
        }

        [Theory]
        [InlineData("show.tar.gz", ".gz", ".tar.gz", "show", "show.tar")]
        [InlineData("notes", "", "", "notes", "notes")]
        [InlineData(".cfg", ".cfg", ".cfg", "", "")]
        public void ExtensionsSplitAtTheFirstOrLastDot(string name, string last, string all, string noExtensions, string withoutFinal)
        {
            Assert.Equal(last, name.GetLastExtension());
            Assert.Equal(all, name.GetAllExtensions());
            Assert.Equal(noExtensions, name.GetNameWithNoExtensions());
            Assert.Equal(withoutFinal, name.GetNameWithoutFinalExtension());
        }

        [Theory]
        [InlineData("mix.show", ".show", "mix")]
        [InlineData(".show", ".show", ".show")]
        [InlineData("mix.show.bak", ".show", "mix.show.bak")]
        public void OnlyATrailingExtensionAfterANameIsRemoved(string name, string extension, string expected)
        {
            Assert.Equal(expected, name.RemoveSpecificExtensionFromEnd(extension));
        }
    }
}
