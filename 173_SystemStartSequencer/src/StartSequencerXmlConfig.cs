/*
 * Loads a one-time XML configuration and exposes its application and argument element sequences.
 * The file path comes from a "-config:" command-line argument, defaulting to SSSConfig.xml, and
 * any relative path is passed through ProcessUtil.ExecutableRelativePathToAbsolute. The root must
 * hold an "applications" node with at least one "application" child and an "args" node with at
 * least one "arg" child. Failures are traced rather than thrown, so callers detect a failed load
 * only by finding the properties null.
 */
using System;
using System.IO;
using System.Configuration;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace SystemStartSequencer
{

    public class StartSequencerXmlConfig : Singleton<StartSequencerXmlConfig>
    {
        /// <summary>
        /// Set only after both sections validate; a later RegisterPackage call then throws, and the
        /// catch below traces that instead of propagating it.
        /// </summary>
        private bool pathToken = false;
        private IEnumerable<XElement> parentLog = null;
        private IEnumerable<XElement> lockMap = null;
        private static readonly SeverityTraceSource activeCaption = new SeverityTraceSource("StartSequencerXmlConfig", SourceLevels.Information);

        public void RegisterPackage()
        {
            try
            {
                if (pathToken)
                {
                    throw new InvalidOperationException("Cannot parse XML configuration more than once");
                }
                string[] vendor = Environment.GetCommandLineArgs();

                string dataLength = null;
                // Every argument is scanned, so if several carry -config: the last wins, e.g.
                // "-config:a.xml -config:b.xml" yields b.xml.
                foreach (string stylesIterator in vendor)
                {
                    if (stylesIterator.StartsWith("-config:"))
                        dataLength = stylesIterator.Substring("-config:".Length);
                }
                // True when the path must be resolved: the default name or a non-rooted path; a
                // rooted path like C:\cfg\x.xml is used as given.
                bool fileName;
                if (dataLength == null)
                {
                    activeCaption.TraceEvent(TraceEventType.Information, 0, "Config file not supplied. Defaulting to SSSConfig.xml.");
                    dataLength = "SSSConfig.xml";
                    fileName = true;
                }
                else {
                    fileName = !Path.IsPathRooted(dataLength);
                }
                if (fileName)
                    dataLength = ProcessUtil.ExecutableRelativePathToAbsolute(dataLength);
                activeCaption.TraceEvent(TraceEventType.Information, 0, "Config file is: {0}", dataLength);

                // A missing file or malformed XML throws here and lands in the catch, leaving both
                // properties null.
                XElement primary = XElement.Load(dataLength);
                XElement newProvider = primary.Element("applications");
                // Any() demands at least one child, so an empty applications element counts as a
                // parse failure.
                if (newProvider != null && newProvider.Elements("application").Any())
                    ApplicationXElements = newProvider.Elements("application");
                else
                    throw new ConfigurationErrorsException("Could not parse 'applications' xml node.");
                // ApplicationXElements is already assigned by this point, so a missing args node
                // leaves it set while pathToken stays false.
                XElement unparser = primary.Element("args");
                if (unparser != null && unparser.Elements("arg").Any())
                    ArgumentXElements = unparser.Elements("arg");
                else
                    throw new ConfigurationErrorsException("Could not parse 'args' xml node.");
                pathToken = true;
            }
            catch (Exception exception)
            {
                activeCaption.TraceEvent(TraceEventType.Error, 0, "Init: Cannot parse XML config, exception {0}", exception);
            }
        }

        /// <summary>
        /// Null until a load gets past the applications check; otherwise the lazy sequence of
        /// application elements.
        /// </summary>
        public IEnumerable<XElement> ApplicationXElements
        {
            get
            {
                return this.parentLog;
            }
            private set
            {
                this.parentLog = value;
            }
        }

        public IEnumerable<XElement> ArgumentXElements
        {
            get
            {
                return this.lockMap;
            }
            private set
            {
                this.lockMap = value;
            }
        }

    }

}
