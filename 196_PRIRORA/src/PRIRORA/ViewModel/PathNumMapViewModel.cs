/*
 * Exposes a process-wide path-number map viewer to the UI through a single shared instance. Every
 * member fetches the viewer again through PathNumMapViewer. In design mode that viewer is null, so
 * the queries return null, or -1 for display numbers. The constructor forwards the viewer's
 * MapChanged events through this object's own MapChanged, with this object as sender. Dispose
 * unsubscribes from the viewer and drops all handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.ViewModel
{
    public sealed class PathNumMapViewModel : PRIRORA.UIFramework.ViewModel
    {
        private PathNumMapViewModel()
        {
            var viewer = PathNumMapViewer;
            if (viewer != null)
                viewer.MapChanged += OnViewerMapChanged;
        }

        /// <summary>
        /// Created during type initialisation, so the constructor's subscription to the viewer
        /// happens once per process.
        /// </summary>
        private static readonly PathNumMapViewModel instance = new PathNumMapViewModel();
        public static PathNumMapViewModel Instance { get { return instance; } }

        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        private static PathNumMapViewer PathNumMapViewer
        {
            // Returns null in design mode, so designers can build the view without the runtime
            // viewer.
            get { return ProcessUtil.IsInDesignMode ? null : PathNumMapViewer.TheViewer; }
        }

        public PathNumMapViewerControl GetMapViewerControl(AssignerRegularity regularity)
        {
            var viewer = PathNumMapViewer;
            if (viewer == null)
                return null;

            return viewer.GetMapViewerControl(regularity);
        }

        public int GetDisplayNumber(AssignerRegularity regularity, int regular)
        {
            var viewer = PathNumMapViewer;
            // -1 means no viewer is available, not a map entry.
            if (viewer == null)
                return -1;

            return viewer.GetDisplayNumber(regularity, regular);
        }

        public IReadOnlyList<int> GetVisibleDisplayNumbers(AssignerRegularity regularity)
        {
            var viewer = PathNumMapViewer;
            // Callers must handle null, returned when no viewer is available.
            if (viewer == null)
                return null;

            return viewer.GetVisibleDisplayNumbers(regularity);
        }

        private void OnViewerMapChanged(object sender, AssignerRegularityEventArgs e)
        {
            RaiseMapChanged(e);
        }


        public event EventHandler<AssignerRegularityEventArgs> MapChanged;

        private void RaiseMapChanged(AssignerRegularityEventArgs args)
        {
            // Copying the delegate to a local first means a handler removed between the check and
            // the call cannot cause a null invocation.
            EventHandler<AssignerRegularityEventArgs> evt = MapChanged;
            if (evt != null)
                evt(this, args);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    var viewer = PathNumMapViewer;
                    if (viewer != null)
                        viewer.MapChanged -= OnViewerMapChanged;

                    // Clears all subscribers so this object no longer holds references to them.
                    MapChanged = null;
                }
            }
            finally
            {
                // The finally block makes sure base disposal runs even if unsubscribing throws.
                base.Dispose(disposing);
            }
        }
    }
}
