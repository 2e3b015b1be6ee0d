using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.AccessControlArgs;
using PRIRORA.Severity;

namespace PRIRORA.AudioServer.AccessControl
{
    /// <summary>
    /// The console's access control (reached through <c>Singleton&lt;AccessControlManager&gt;</c>): it holds the
    /// access levels and the level each client runs at, through the functions the menus look up (002's groups and
    /// view models): "AccessControlLevels" (ControlStatic; the set-up screen's table shows the levels and sends the
    /// edited list back) and, for each local and remote client slot, "CurrentAccessLevel" (the client's access
    /// control and the set-up screen's active level show it and ask to switch to another level). The levels start as
    /// the built-in ones (Admin and Default with every feature, Senior Operator, Operator) and each client at
    /// Default; they are held for the run.
    /// </summary>
    public sealed class AccessControlManager
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AccessControlManager", SourceLevels.Information);

        private readonly object m_lock = new object();
        private readonly List<CurrentLevelFunction> m_currentLevels = new List<CurrentLevelFunction>();
        private List<AccessControlLevelValues> m_levels;
        private LevelsFunction m_levelsFunction;

        private AccessControlManager()
        {
        }

        /// <summary>Makes the access control functions (once), with the built-in levels and every client at Default.</summary>
        public void Initialise()
        {
            lock (m_lock)
            {
                if (m_levelsFunction != null)
                    return;
                m_levels = new List<AccessControlLevelValues>
                {
                    BuiltInLevel(AccessControlFeatures.AdminId, AccessControlFeatures.Admin),
                    BuiltInLevel(AccessControlFeatures.DefaultId, AccessControlFeatures.Default),
                    BuiltInLevel(Guid.NewGuid(), AccessControlFeatures.SeniorOperator),
                    BuiltInLevel(Guid.NewGuid(), AccessControlFeatures.Operator),
                };
                m_levelsFunction = new LevelsFunction(this, new AccessControlLevelEventArgs(new List<AccessControlLevelValues>(m_levels)));
                AccessControlLevelValues defaultLevel = Find(AccessControlFeatures.DefaultId);
                foreach (AssignerRegularity regularity in new[] { AssignerRegularity.LocalClient, AssignerRegularity.RemoteClient })
                {
                    foreach (int regular in AssignerRegularityHelper.AllRegulars(regularity))
                        m_currentLevels.Add(new CurrentLevelFunction(this, regularity, regular, defaultLevel));
                }
            }
        }

        private static AccessControlLevelValues BuiltInLevel(Guid id, string name)
        {
            // A copy: the built-in feature tables are shared.
            var features = new Dictionary<AccessControlledFeature, bool>(AccessControlFeatures.GetAccessLevelFeatures(name));
            return new AccessControlLevelValues(id, name, string.Empty, false, features);
        }

        private AccessControlLevelValues Find(Guid id)
        {
            return m_levels.FirstOrDefault(level => level.Id == id);
        }

        /// <summary>
        /// Takes the edited list of levels; each client keeps its level (as edited), or goes to Default when its
        /// level was deleted.
        /// </summary>
        private void SetLevels(List<AccessControlLevelValues> levels)
        {
            if (levels == null || levels.Count == 0)
                return;

            var changedClients = new List<Tuple<CurrentLevelFunction, AccessControlLevelValues>>();
            lock (m_lock)
            {
                m_levels = new List<AccessControlLevelValues>(levels);
                foreach (CurrentLevelFunction client in m_currentLevels)
                    changedClients.Add(Tuple.Create(client, Find(client.Level.Id) ?? Find(AccessControlFeatures.DefaultId)));
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, "Access levels changed: {0}.", string.Join(", ", levels.Select(level => level.Name)));

            m_levelsFunction.SendToDisplays(new AccessControlLevelEventArgs(new List<AccessControlLevelValues>(levels)));
            foreach (var client in changedClients)
                client.Item1.Show(client.Item2);
        }

        /// <summary>Switches a client to the held level of the id asked for; an id of no held level is ignored.</summary>
        private void ActivateLevel(CurrentLevelFunction client, Guid id)
        {
            AccessControlLevelValues level;
            lock (m_lock)
            {
                level = Find(id);
            }
            if (level == null)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "{0} {1} asked for an access level that is not held ({2}).", client.Regularity, client.Regular, id);
                return;
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, "{0} {1} switched to access level {2}.", client.Regularity, client.Regular, level.Name);
            client.Show(level);
        }

        /// <summary>"AccessControlLevels": shows the levels and takes the edited list.</summary>
        private sealed class LevelsFunction : AssignerFunction
        {
            private readonly AccessControlManager m_manager;

            public LevelsFunction(AccessControlManager manager, AccessControlLevelEventArgs initialValue)
                : base("AccessControlLevels", AssignerRegularity.ControlStatic, 0, 0, DisplayAs.DisplayAsUnknown, initialValue, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.None)
            {
                m_manager = manager;
            }

            protected override void Input(ValueEventArgs e)
            {
                if (e is AccessControlLevelEventArgs levels)
                    m_manager.SetLevels(levels.AccessControlLevels);
            }
        }

        /// <summary>"CurrentAccessLevel" of a client slot: shows the client's level and takes a request for another.</summary>
        private sealed class CurrentLevelFunction : AssignerFunction
        {
            private readonly AccessControlManager m_manager;
            private volatile AccessControlLevelValues m_level;

            public CurrentLevelFunction(AccessControlManager manager, AssignerRegularity regularity, int regular, AccessControlLevelValues level)
                : base("CurrentAccessLevel", regularity, regular, 0, DisplayAs.DisplayAsUnknown, new ActiveAccessControlLevelEventArgs(regular, level), InputValidity.Valid, OutputValidity.Valid, DisplayUnits.None)
            {
                m_manager = manager;
                m_level = level;
            }

            public AccessControlLevelValues Level => m_level;

            public void Show(AccessControlLevelValues level)
            {
                m_level = level;
                SendToDisplays(new ActiveAccessControlLevelEventArgs(Regular, level));
            }

            protected override void Input(ValueEventArgs e)
            {
                if (e is ActiveAccessControlLevelEventArgs request && request.ActiveAccessControlLevel != null)
                    m_manager.ActivateLevel(this, request.ActiveAccessControlLevel.Id);
            }
        }
    }
}
