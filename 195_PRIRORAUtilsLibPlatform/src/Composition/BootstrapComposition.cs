using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;

namespace PRIRORA.UtilsLib.Platform.Composition
{
    /// <summary>
    /// Calling Run for a component with IComponent will ensure that all exports of IComponent are run via ComposeParts.
    /// </summary>
    public static class BootstrapComposition
    {
        /// <summary>
        /// A single container is shared by every Run call across all component types, so the
        /// catalog scan happens once per process.
        /// </summary>
        private static readonly object m_CompositionObject = new object();
        private static CompositionContainer m_CompositionContainer;

        /// <summary>
        /// Run the composition for the given component type.
        /// </summary>
        /// <typeparam name="TComponent">The component type to run.</typeparam>
        /// <param name="traceSource">Trace to output errors to</param>
        public static void Run<TComponent>(TraceSource traceSource)
        {
            // Container creation is locked, but composition itself runs outside the lock.
            InitCompositionContainer(traceSource)
                .InitComponent<TComponent>(traceSource);
        }

        /// <summary>
        /// Compose the component parts.
        /// </summary>
        /// <typeparam name="TComponent">The component type being bootstrapped</typeparam>
        /// <param name="compositionContainer">The composition container to compose the component</param>
        /// <param name="traceSource">Error tracing</param>
        /// <returns>The composition container.</returns>
        static CompositionContainer InitComponent<TComponent>(
            this CompositionContainer compositionContainer,
            TraceSource traceSource)
        {
            PriroraAssert.Assert(compositionContainer != null);
            
            try
            {
                //  All exports of IComponent will be run
                if (traceSource != null)
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("{0}.{1} calling ComposeParts on {2}", "BootstrapComposition", "Run", typeof(TComponent)));
                }
                // The importer is composed and then discarded; only the exports' construction and
                // the importer's OnImportsSatisfied have any effect.
                compositionContainer.ComposeParts(new InitComponentImporter<TComponent>());
            }
            catch (CompositionException ce)
            {
                if (traceSource != null)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, ce.ToString());
                }
                else
                {
                    Console.WriteLine(ce.ToString());
                }
                // Composition errors are logged, then rethrown to the caller.
                throw;
            }
            return compositionContainer;
        }

        /// <summary>
        /// If the composition container is null, create a new one looking through the executable directory for modules.
        /// </summary>
        /// <param name="traceSource">Diagnostics channels to output to</param>
        /// <returns>The composition container.</returns>
        static CompositionContainer InitCompositionContainer(TraceSource traceSource)
        {
            //  Guarantee that composition for exports never happen concurrently.
            lock (m_CompositionObject)
            {
                //  If the composition container hasn't been initialised make one.
                if (m_CompositionContainer == null)
                {
                    //  Initalise the module catalog to cataloge any exports in dlls and exes from the executable directory.
                    string moduleRoot = PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory;
                    // Both dll and exe files in the executable directory are scanned;
                    // SafeDirectoryCatalog is given the trace source.
                    m_CompositionContainer = new CompositionContainer(
                        new AggregateCatalog(
                            new SafeDirectoryCatalog(moduleRoot, "*.dll", traceSource),
                            new SafeDirectoryCatalog(moduleRoot, "*.exe", traceSource)
                                )
                                                    );
                }
                return m_CompositionContainer;
            }
        }
    }
}
