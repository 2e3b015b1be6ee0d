/*
 * Loads a show's metadata from a directory and checks it against the running system's model, the
 * supported major data version and the sample rate. It then passes the metadata on as both output
 * and feedback data. Reading comes first, and the checks then run in a fixed order. Any failure
 * logs an error, sets a user-facing message and throws, so the wrapped metadata is added only when
 * every check passes.
 */
using PRIRORA.RalneRen.Platform;
using PRIRORA.RalneRen.Platform.ModelCompatibility;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using System;
using System.Diagnostics;

using System.IO;

using PRIRORA.NetworkTypes;
using Options;
using PRIRORA.Severity;
using PRIRORA.ProjectLib;
using PRIRORA.UtilsLib;

namespace Project
{
    class ReadMetadataWorkElement : WorkElement
    {
        /// <summary>
        /// This is the highest data major version that can be loaded. For example, a show with
        /// major version 6 is rejected, while 5 or lower passes the version check.
        /// </summary>
        private const int SupportedDataMajorVersion = 5;
        private readonly string showItemDirPath;
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("ReadMetadataWorkElement", SourceLevels.Information);
        public ReadMetadataWorkElement(WorkElement mother, string showItemDirPath) : base(mother, "Read client metadata")
        {
            this.showItemDirPath = showItemDirPath;
        }

        protected override void DoTheWork()
        {
            var metadata = ReadMetadata();

            // The checks run before anything is added, so a rejected show leaves OutputData and
            // FeedbackData untouched.
            CheckDataCompatibility(metadata);

            var showTitleData = new XmlMetadataWrapper() { Metadata = new ProjectMetadata(metadata) };

            // The same wrapper instance goes into both the output and the feedback collections.
            OutputData.Add(showTitleData);

            FeedbackData.Add(showTitleData);

            traceSource.TraceEvent(TraceEventType.Information, 0, "Showfile metadata:");
            traceSource.TraceEvent(TraceEventType.Information, 0, metadata.ToLogString());
        }

        private ProjectMetadata ReadMetadata()
        {
            // A missing directory fails early, with its own user message, before any
            // deserialization is attempted.
            if (!Directory.Exists(showItemDirPath))
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Cannot find directory \"{0}\"", showItemDirPath);
                UserErrorMessage = "Cannot find the metadata for this show.";
                throw new DirectoryNotFoundException("No directory for client load data.");
            }

            ProjectMetadata metadata;

            try
            {
                metadata = MetadataUtils.LoadMetadataFromDir(showItemDirPath);

                // A null result is turned into an exception here so that it goes through the catch
                // below and gets the same log entry and user message as a deserialization failure.
                if (metadata == null)
                {
                    throw new NullReferenceException("Null metadata!");
                }
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "ReadTheMetadata deserialization failed with {0}", e);
                UserErrorMessage = "Bad or incompatible data during load.";
                // A bare rethrow keeps the original exception and stack trace after the user
                // message has been set.
                throw;
            }

            return metadata;
        }

        private void CheckDataCompatibility(ProjectMetadata metadata)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "TestDataCompatibility: got metadata {0}", metadata.ToDiagString());

            // The order decides which user message wins: a model mismatch is reported before a
            // version problem, and a version problem before a sample-rate problem.
            CheckModelCompatibility(metadata);
            CheckVersionCompatibility(metadata);
            CheckSampleRateCompatibility(metadata);
        }

        private void CheckModelCompatibility(ProjectMetadata metadata)
        {
            // Only models listed as loadable are accepted, and the message names both the show's
            // model and the current system model.
            if (!ModelShowfileCompatibility.ModelsToLoadFrom.Contains(metadata.SystemModel))
            {
                Model showModel = metadata.SystemModel;
                Model systemModel = SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.GetValue();

                traceSource.TraceEvent(TraceEventType.Error, 0,
                    "Cannot load a show from {0} on {1}.", showModel, systemModel);

                UserErrorMessage = string.Format("Cannot load a showfile from {0} on {1}.", showModel, systemModel);
                throw new InvalidDataException(string.Format("Incompatible showfile data model. Us {0}, data {1}.", systemModel, showModel));
            }
        }

        private void CheckVersionCompatibility(ProjectMetadata metadata)
        {
            if (metadata.MajorVersion > SupportedDataMajorVersion)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    "Incompatible project data major version. Us {0}, data {1}", SupportedDataMajorVersion, metadata.MajorVersion);

                UserErrorMessage = string.Format("Cannot load this show. Version too new (v{0}).", metadata.MajorVersion);
                throw new InvalidDataException(string.Format("Incompatible project data major version. Us {0}, data {1}", SupportedDataMajorVersion,
                    metadata.MajorVersion));
            }
        }

        private void CheckSampleRateCompatibility(ProjectMetadata metadata)
        {
            // The sample rate has to match exactly only when the system supports neither interop
            // mode nor sample-rate-agnostic processing. Otherwise any rate is accepted.
            if (!Options.Options.SupportsInteropMode && !Options.Options.HasSampleRateAgnosticProcessingCapabilities)
            {
                var currentSampleRate = SystemSettingsViewer.TheSettingsViewer.CurrentSampleRate.GetValue();
                if (metadata.SystemSampleRate != currentSampleRate)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Incompatible sample rate. Us {0}, data {1}",
                        currentSampleRate, metadata.SystemSampleRate);

                    UserErrorMessage = string.Format("Cannot load a show with {0} sample rate on console set to {1} sample rate.", 
                            metadata.SystemSampleRate.ToDescription(),
                            currentSampleRate.ToDescription());

                    throw new InvalidDataException(string.Format("Incompatible sample rate. Us {0}, data {1}", currentSampleRate,
                        metadata.SystemSampleRate));
                }
            }
        }
    }

}
