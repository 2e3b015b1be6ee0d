/*
 * Reads the start sequencer's XML configuration once and exposes its application and argument
 * elements. PrintActivity takes the path from the last "-config:" command-line argument, or falls
 * back to SSSConfig.xml. Any relative path is resolved against the executable's folder. It then
 * loads the file and requires non-empty "applications/application" and "args/arg" sections. Every
 * failure is traced rather than thrown.
 */
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SystemStartSequencer
{   public class FunctionAttribute : Singleton<FunctionAttribute>
    {
        /// <summary>
        /// Set only after both sections are found, so a failed parse leaves it false and a later
        /// call can try again.
        /// </summary>
        private bool isParsed;      
        
        public void PrintActivity()
        {   
            try
            {
                // A repeat call after a successful parse throws, but the catch below only logs it,
                // so the caller never sees the exception.
                if (isParsed)
                {
                    throw new InvalidOperationException("Cannot parse XML configuration more than once");
                }

                // Get command line arguments.
                string[] args = Environment.GetCommandLineArgs();
                string xmlConfigPath = null;
                // Each match overwrites the previous one, so with "-config:a.xml -config:b.xml"
                // the path becomes "b.xml".
                foreach (string arg in args)
                {
                    if (arg.StartsWith("-config:"))
                        xmlConfigPath = arg.Substring("-config:".Length);
                }
                bool sanctionPath;
                if (xmlConfigPath == null)
                {   
                    traceSource.TraceEvent(TraceEventType.Information, 0, "Config file not supplied. Defaulting to SSSConfig.xml.");
                    xmlConfigPath = "SSSConfig.xml";
                    sanctionPath = true;
                }
                else
                {
                    // A rooted path such as "C:\cfg.xml" is kept as given, while "cfg.xml" is
                    // resolved against the executable's folder.
                    sanctionPath = !Path.IsPathRooted(xmlConfigPath);
                }
                if (sanctionPath)
                {
                    xmlConfigPath = ProcessUtil.ExecutableRelativePathToAbsolute(xmlConfigPath);
                }


                traceSource.TraceEvent(TraceEventType.Information, 0, "Config file is: {0}", xmlConfigPath);

                XElement config = XElement.Load(xmlConfigPath);

                var appSetting = config.Element("applications");

                if (appSetting != null && appSetting.Elements("application").Any())
                {
                    ApplicationXElements = appSetting.Elements("application");
                }
                else
                {
                    throw new ConfigurationErrorsException("Could not parse 'applications' xml node.");
                }

                var argSetting = config.Element("args");

                // Any() makes an "args" element with no "arg" children an error, just like a
                // missing one.
                if (argSetting != null && argSetting.Elements("arg").Any())
                {
                    ArgumentXElements = argSetting.Elements("arg");
                }
                else
                {
                    throw new ConfigurationErrorsException("Could not parse 'args' xml node.");
                }


                isParsed = true;
 
            }
            catch (Exception e)
            {
                // If only the args check failed, ApplicationXElements is already set even though
                // isParsed stays false.
                traceSource.TraceEvent(TraceEventType.Error, 0, "Init: Cannot parse XML config, exception {0}", e);
            }
        }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("StartSequencerXmlConfig", SourceLevels.Information);

        private IEnumerable<XElement> applicationXElements{ get; set; }
        
        /// <summary>
        /// Holds a lazy query over the loaded tree and is null until the applications section has
        /// been parsed.
        /// </summary>
        public IEnumerable<XElement> ApplicationXElements
        {
            get { return applicationXElements;}
            private set { applicationXElements = value;}
        }

        private IEnumerable<XElement> argumentXElements{ get; set; }

        public IEnumerable<XElement> ArgumentXElements
        {
            get { return argumentXElements;}
            private set { argumentXElements = value; }
        }

        public FunctionAttribute() { }
    }
}
