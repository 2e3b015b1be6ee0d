using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using PRIRORA.Severity;

namespace PRIRORA.IONet.Snapshotting
{
    /// <summary>Where and when the I/O network's configuration is kept in a file (a program's own choice, e.g. 020's).</summary>
    public interface ISpecifiesFileSync
    {
        /// <summary>The file the configuration is written to.</summary>
        string FilePath { get; }

        /// <summary>The time between two looks at whether the file is to be written.</summary>
        TimeSpan Period { get; }

        /// <summary>How many earlier files are kept beside it (FilePath.1 the newest).</summary>
        uint RotatedFileCount { get; }

        /// <summary>Whether the file may be written now.</summary>
        bool MaySyncToFileNow { get; }
    }

    /// <summary>
    /// Keeps the I/O network's configuration (its current snapshot) in the file the registered specifier names: each
    /// period, when the specifier allows it and the network has changed since the file was last written, the snapshot is
    /// written there as XML, the file before it moving to FilePath.1 (and so on, up to the rotated file count).
    /// </summary>
    public sealed class FileSyncSpecifier
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("FileSyncSpecifier", SourceLevels.Information);
        private static readonly Lazy<FileSyncSpecifier> instance = new Lazy<FileSyncSpecifier>(() => new FileSyncSpecifier());

        private readonly object syncRoot = new object();
        private ISpecifiesFileSync specifier;
        private Timer timer;
        private ulong? writtenVersion;

        private FileSyncSpecifier()
        {
        }

        public static FileSyncSpecifier Instance => instance.Value;

        /// <summary>The specifier in force; setting one starts syncing to its file (null stops it).</summary>
        public ISpecifiesFileSync Specifier
        {
            get
            {
                lock (syncRoot)
                {
                    return specifier;
                }
            }
            set
            {
                lock (syncRoot)
                {
                    timer?.Dispose();
                    timer = null;
                    specifier = value;
                    writtenVersion = null;
                    if (value != null)
                    {
                        timer = new Timer(OnTimer, value, value.Period, value.Period);
                    }
                }
            }
        }

        private void OnTimer(object state)
        {
            var current = (ISpecifiesFileSync)state;
            lock (syncRoot)
            {
                if (current != specifier)
                {
                    return;
                }
                try
                {
                    SyncToFile(current);
                }
                catch (Exception ex)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "Failed to sync the IO network to {0} with {1}", current.FilePath, ex);
                }
            }
        }

        private void SyncToFile(ISpecifiesFileSync current)
        {
            if (!current.MaySyncToFileNow)
            {
                return;
            }
            Snapshot snapshot = NetManager.Instance.Snapshotter.GetCurrentSnapshot(out ulong version);
            if (writtenVersion == version)
            {
                return;
            }

            string path = current.FilePath;
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            string newPath = path + ".new";
            using (XmlWriter writer = XmlWriter.Create(newPath, new XmlWriterSettings { Indent = true }))
            {
                new DataContractSerializer(typeof(Snapshot)).WriteObject(writer, snapshot);
            }
            Rotate(path, current.RotatedFileCount);
            File.Move(newPath, path);
            writtenVersion = version;
            trace.TraceEvent(TraceEventType.Verbose, 0, "IO network version {0} written to {1}", version, path);
        }

        /// <summary>Moves FilePath to FilePath.1, FilePath.1 to FilePath.2 ..., dropping the oldest beyond the count.</summary>
        private static void Rotate(string path, uint count)
        {
            if (!File.Exists(path))
            {
                return;
            }
            if (count == 0)
            {
                File.Delete(path);
                return;
            }
            string oldest = path + "." + count;
            if (File.Exists(oldest))
            {
                File.Delete(oldest);
            }
            for (uint i = count - 1; i >= 1; i--)
            {
                string older = path + "." + i;
                if (File.Exists(older))
                {
                    File.Move(older, path + "." + (i + 1));
                }
            }
            File.Move(path, path + ".1");
        }
    }
}
