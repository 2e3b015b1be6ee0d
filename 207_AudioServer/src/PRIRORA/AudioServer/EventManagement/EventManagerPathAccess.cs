using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.EventManagement.Hosts.AudioServerInterfaces;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.UIConfig;

namespace PRIRORA.AudioServer.EventManagement
{
    /// <summary>
    /// The paths the event manager's fader, AFV and path control modules (069) attach to: a path is in use while the
    /// console's path numbering shows it, and tells its listeners when that changes.
    /// </summary>
    public sealed class EventManagerPathAccess : IEventManagerPathAccessor
    {
        private readonly object m_lock = new object();
        private readonly Dictionary<Tuple<AssignerRegularity, int>, AccessiblePath> m_paths = new Dictionary<Tuple<AssignerRegularity, int>, AccessiblePath>();
        private readonly PathNumMapViewer m_viewer;

        public EventManagerPathAccess()
        {
            m_viewer = PathNumMapViewer.TheViewer;
            m_viewer.MapChanged += OnMapChanged;
        }

        /// <summary>Null for a regularity that is no path, or a negative regular.</summary>
        public IEventManagerAccessiblePath GetPath(AssignerRegularity regularity, int regular)
        {
            if (!PathRegularityConfig.AllPathRegularities.Contains(regularity) || regular < 0)
                return null;
            lock (m_lock)
            {
                var key = Tuple.Create(regularity, regular);
                if (!m_paths.TryGetValue(key, out AccessiblePath path))
                    m_paths[key] = path = new AccessiblePath(regularity, regular, m_viewer.PathDisplayed(regularity, regular));
                return path;
            }
        }

        private void OnMapChanged(object sender, AssignerRegularityEventArgs e)
        {
            List<AccessiblePath> paths;
            lock (m_lock)
                paths = m_paths.Values.Where(p => p.RegularAndRegularity.Regularity == e.Regularity).ToList();
            foreach (AccessiblePath path in paths)
                path.SetInUse(m_viewer.PathDisplayed(e.Regularity, path.RegularAndRegularity.Regular));
        }

        private sealed class AccessiblePath : IEventManagerAccessiblePath
        {
            private bool m_inUse;

            public AccessiblePath(AssignerRegularity regularity, int regular, bool inUse)
            {
                RegularAndRegularity = new RegularAndRegularity(regularity, regular);
                m_inUse = inUse;
            }

            public event EventHandler InUseChanged;

            public bool InUse => m_inUse;

            public RegularAndRegularity RegularAndRegularity { get; }

            public void SetInUse(bool inUse)
            {
                if (m_inUse == inUse)
                    return;
                m_inUse = inUse;
                InUseChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
