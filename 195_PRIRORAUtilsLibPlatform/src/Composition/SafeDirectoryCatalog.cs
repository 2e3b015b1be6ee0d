/*
 * Builds a composition catalog from the assemblies in one directory, searching only its top level
 * for files that match a pattern (by default *.dll). The constructor wraps each file in its own
 * assembly catalog and forces part discovery so that load errors surface inside its try block. It
 * keeps only catalogs with at least one part, in an inner aggregate catalog. Files that fail to
 * load are logged as warnings and skipped. Parts delegates to the aggregate until Dispose releases
 * it; after that, Parts throws ObjectDisposedException.
 */
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System;

namespace PRIRORA.UtilsLib.Platform.Composition
{

    public class SafeDirectoryCatalog : ComposablePartCatalog
    {
        private readonly TraceSource traceSource;
        
        private volatile bool disposed;
        
        private AggregateCatalog aggregateCatalog;
        
        public SafeDirectoryCatalog(string directory, string searchPattern = "*.dll",
                                    TraceSource traceSource = null)
        {
            this.traceSource = traceSource;
            string[] files;
            try
            {
                files = Directory.EnumerateFiles(directory, searchPattern, SearchOption.TopDirectoryOnly).ToArray();
            }
            catch (Exception exception)
            {
                // Any enumeration failure, such as a missing directory or denied access, becomes
                // an InvalidOperationException that carries the original as its inner exception.
                throw new InvalidOperationException("Failed to create new " + typeof (SafeDirectoryCatalog), exception);
            }
            aggregateCatalog = new AggregateCatalog();
            foreach (string fileName in files)
            {
                try
                {
                    // Exception types other than the three caught below propagate and abort
                    // construction.
                    var catalog = new AssemblyCatalog(fileName);

                    //force discovery here in a try/catch block
                    if (catalog.Parts.ToArray().Length > 0)
                    {
                        // An assembly that loads but exports no parts is left out.
                        aggregateCatalog.Catalogs.Add(catalog);
                    }
                }
                catch (ReflectionTypeLoadException exception)
                {
                    LogLoadFailure(exception, fileName);
                }
                catch (BadImageFormatException exception)
                {
                    LogLoadFailure(exception, fileName);
                }
                catch (FileNotFoundException exception)
                {
                    LogLoadFailure(exception, fileName);
                }
            }
        }

        private void LogLoadFailure(Exception exception, string fileName)
        {
            // With no trace source, load failures are skipped without any record.
            traceSource?.TraceEvent(TraceEventType.Warning, 0, "Caught exception loading {0}: {1}", fileName,
                                    exception.Message);
        }

        /// <summary>
        /// Overload resolution picks this method for type-load failures, and it adds one line per
        /// loader exception.
        /// </summary>
        private void LogLoadFailure(ReflectionTypeLoadException exception, string fileName)
        {
            traceSource?.TraceEvent(TraceEventType.Warning, 0, "Caught exception loading {0}: {1}", fileName,
                                    exception.Message);
            traceSource?.TraceEvent(TraceEventType.Warning, 0, "Loader exceptions are:");
            foreach (Exception loaderException in exception.LoaderExceptions)
            {
                traceSource?.TraceEvent(TraceEventType.Warning, 0, "    " + loaderException.Message);
            }
        }

        public override IQueryable<ComposablePartDefinition> Parts
        {
            get
            {
                ThrowIfDisposed();
                return aggregateCatalog.Parts;
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Only the first disposing call releases the inner catalog; later calls just reach
                // the base.
                if (!disposing || disposed)
                {
                    return;
                }
                aggregateCatalog.Dispose();
                aggregateCatalog = null;
                disposed = true;
            }
            finally
            {
                // Runs on every call, even when disposing the aggregate throws.
                base.Dispose(disposing);
            }
        }
        
        [DebuggerStepThrough]
        private void ThrowIfDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(typeof(SafeDirectoryCatalog).ToString());
            }
        }
    }
}
