/*
 * Registers an interactive diagnostic command level that lets an operator list subscribed clients,
 * export a client's data to a file, import it back, and list the files in the user offline config
 * directory. The constructor creates that directory before registering the commands, so the
 * handlers can use m_dirPath. Export and import build their file name from the user-given name
 * plus the extension that the subscribed client reports. They then pass the bytes to or from the
 * service as a Memento.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.OfflineConfig.Network.Data;
using System.IO;
using System;
using PRIRORA.Severity;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

namespace PRIRORA.OfflineConfig
{
    class DiagnosticCmds
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("DiagnosticCmds", SourceLevels.Information);

        private readonly OfflineConfigService m_service;
        private readonly string m_dirPath;

        public DiagnosticCmds(OfflineConfigService service)
        {
            m_service = service;
            m_dirPath = SystemFilePaths.UserOfflineConfigDir;

            // A failure to create the directory is only traced, so the commands are still
            // registered even if the directory is missing.
            try
            {
                Directory.CreateDirectory(m_dirPath);
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, "Unable to create user offline config directory with {0}", e);
            }
            AddCmds();
        }

        #region private
        private void AddCmds()
        {
            CmdLevel levelOc = Singleton<Interp>.Instance.FindOrAddLevel("OLC", "Offline Config");
            levelOc.AddCmd(new Cmd("Clients", "Show all registered clients", ShowClientsCmd));
            levelOc.AddCmd(new Cmd("Export", "Export client data to file", ExportClientDataCmd,
                new[]
                {
                    new MandatoryArgument("type", "Type of client"),
                    new MandatoryArgument("filename", "Export file name without extension")
                }));
            levelOc.AddCmd(new Cmd("Import", "Import client data from file", ImportClientDataCmd,
                new[]
                {
                    new MandatoryArgument("type", "Type of client"),
                    new MandatoryArgument("filename", "Export file name without extension")
                }));
            levelOc.AddCmd(new Cmd("LiSt", "Show files in top-level offline config dir", ShowFilesCmd));
        }

        private void ImportClientDataCmd(UserArgumentValues args)
        {
            ClientDataType clientType;
            // The parsed type selects both the file extension and the subscribed client that
            // receives or supplies the data.
            args.GetEnumValueForArgument("type", out clientType);
            string filePath = MakeFilePath(args, clientType);

            using (FileStream file = new FileStream(filePath, FileMode.Open))
            {
                byte[] bytes = new byte[file.Length];
                int numBytesToRead = bytes.Length;
                int numBytesRead = file.Read(bytes, 0, numBytesToRead);
                Console.WriteLine("Read {0} bytes from {1}", numBytesRead, filePath);

                // The whole file content becomes one memento. The service forwards it to the
                // subscribed client of that type and rethrows if that client reports a failed
                // import.
                Memento memento = new Memento(bytes);
                m_service.SetClientMemento(clientType, memento);
            }
        }

        private void ExportClientDataCmd(UserArgumentValues args)
        {
            ClientDataType clientType;
            args.GetEnumValueForArgument("type", out clientType);
            string filePath = MakeFilePath(args, clientType);
            // Refuses to overwrite an existing export; FileMode.CreateNew below also throws if the
            // file appears in between.
            if (File.Exists(filePath))
            {
                Console.WriteLine("Error, cannot overwrite preexisting file path \"{0}\"", filePath);
                return;
            }

            // The service fetches this from the subscribed client and returns null when no client
            // of that type is subscribed or the call fails.
            Memento memento = m_service.GetClientMemento(clientType);
            Console.WriteLine("Saving {0} bytes to \"{1}\"", memento.DataBytes.Length, filePath);

            using (FileStream file = new FileStream(filePath, FileMode.CreateNew))
            {
                file.Write(memento.DataBytes, 0, memento.DataBytes.Length);
            }
        }

        private void ShowClientsCmd()
        {
            List<ClientDataType> types = m_service.GetSubscribedClientTypes();
            foreach (ClientDataType type in types)
            {
                Console.WriteLine("Client: \"{0}\" \"{1}\"", type, m_service.GetClientName(type));
            }
        }

        /// <summary>
        /// Example: filename "backup" with a client extension "cfg" gives backup.cfg inside
        /// m_dirPath; the user supplies the name without its extension.
        /// </summary>
        private string MakeFilePath(UserArgumentValues args, ClientDataType type)
        {
            string partialFilePath = "";
            args.GetValueForArgument("filename", out partialFilePath);
            string ext = m_service.GetClientFileExtension(type);
            return Path.Combine(m_dirPath, $"{partialFilePath}.{ext}");
        }

        private void ShowFilesCmd()
        {
            // Lists only files directly in the directory, not those in subdirectories.
            string [] paths = Directory.GetFiles(m_dirPath);
            foreach (string filePath in paths)
            {
                Console.WriteLine("file: {0}", filePath);
            }
        }
        #endregion private
    }
}
