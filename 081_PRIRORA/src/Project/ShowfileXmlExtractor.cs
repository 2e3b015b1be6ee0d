/*
 * Command-line extraction of a showfile: the zip is unpacked into a new directory beside it named
 * after the file, then every .dat inside is decompressed to an .xml next to it. For example,
 * D:\shows\Gig.show unpacks into D:\shows\Gig. Each step reports to the console and returns rather
 * than throwing. An existing output directory stops the run, so earlier extractions are never
 * overwritten.
 */
using System;
using System.IO;
using PRIRORA.TalbeVik.Platform.FileSystem;
using LZ4;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.ProjectLib;

namespace Project
{
    public class ShowfileXmlExtractor
    {
        public ShowfileXmlExtractor()
        {
        }
        public void Extract(string filePath)
        {
            if (!File.Exists(filePath)) 
            {
                Console.WriteLine("File path " + filePath + " does not exist, exiting.");
                return;
            }

            var showDir = Path.GetDirectoryName(filePath);
            var showName = Path.GetFileNameWithoutExtension(filePath);
            PriroraAssert.Assert(showName != null, "showName != null");
            PriroraAssert.Assert(showDir != null, "showDir != null");
            var outputDir = Path.Combine(showDir, showName);

            if (Directory.Exists(outputDir))
            {
                Console.WriteLine("Output dir " + outputDir + " already exists, exiting.");
                return;
            }

            // The directory is created before unzipping, so a failed unzip leaves it behind and a
            // repeat run stops at the existence check above.
            Directory.CreateDirectory(outputDir);

            if (!UnZipShowFile(filePath, outputDir))
            {
                Console.WriteLine("Unzip failed.");
                return;
            }
            
            try
            {
                DecompressShowFile(outputDir);
            }
            catch (Exception)
            {
                Console.WriteLine(".dat Translation failed.");
                return;
            }

            Console.WriteLine("Completed.");
        }

        private bool UnZipShowFile(string inputFile, string outputDir)
        {
            try
            {
                FileSystemFuncs.UnZip(inputFile, outputDir);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to unzip the " + inputFile + " to " + outputDir + " due to exception " + e.Message);
                return false;
            }
        }

        private void DecompressShowFile(String outputDir)
        {
            // The search is recursive; each .xml is written in the same directory as its .dat.
            foreach (var file in Directory.GetFiles(outputDir, "*.dat", SearchOption.AllDirectories))
            {
                var dir = Path.GetDirectoryName(file);
                PriroraAssert.Assert(dir != null, "outputDir != null");
                DecompressLZ4(file, dir);
            }
        }

        private void DecompressLZ4(String file, String dir)
        {
            try
            {
                var baseName = Path.GetFileNameWithoutExtension(file);
                var outFile = Path.Combine(dir, baseName + ".xml");

                var compressed = File.ReadAllBytes(file);

                // Only files whose header reports LZ4 compression are decompressed; any other .dat
                // is skipped with a message.
                if (!IsNewShowFile(compressed))
                {
                    Console.WriteLine("File " + file + " not in LZ4 format, ignoring.");
                    return;
                }

                // The first 64 Int32 values, 256 bytes, are header, and the stream covers only the
                // bytes after them: a 1000-byte file gives 744 bytes of LZ4 input.
                using (var input = new MemoryStream(compressed, sizeof(Int32) * 64 /*ARCHIVE_HEADER_SIZE*/, compressed.Length - sizeof(Int32) * 64))
                {
                    Console.WriteLine("Uncompressing {0}", file);
                    using (Stream lz4 = new LZ4Stream(input, System.IO.Compression.CompressionMode.Decompress, false, 1024 * 1024))
                    {
                        using (var fileStream = File.OpenWrite(outFile))
                        {
                            try
                            {
                                // A copy failure is reported for this file only and leaves
                                // whatever was written so far in the .xml; the outer handler
                                // catches errors from reading or opening.
                                lz4.CopyTo(fileStream);
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine("Unable to extract {0} because {1}", file, e);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        private bool IsNewShowFile(byte[] buffer)
        {
            try
            {
                MementoSerializationScheme serializationScheme;
                // True only when the header parses and names Lz4Compressed; a header that cannot
                // be parsed throws and counts as false.
                return (ClientDataHeader.GetSerializationScheme(buffer, out serializationScheme) && 
                        (serializationScheme == MementoSerializationScheme.Lz4Compressed));
            }
            catch (Exception)
            {
                // Unexpected show file layout, this is an old show file! Nothing to do here
                return false;
            }
        }
    }    
}
