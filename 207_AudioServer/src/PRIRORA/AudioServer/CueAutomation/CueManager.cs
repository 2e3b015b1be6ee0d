using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.EventManagement;
using PRIRORA.IOActionManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.TalbeVik.OutputActionLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioServer.CueAutomation
{
    /// <summary>
    /// The audio server's cue list and its navigator, as the automation menu (015, 196's cue view models) reaches
    /// them: cues are made, selected, edited and fired through the cue navigator's functions; a fired cue becomes the
    /// current cue, fires its output actions, fades over its fade time (the longest cell of its crossfade filter) and,
    /// when it has an auto transition, fires the next cue once that time has run. The cue list is saved in the
    /// project as "Cue List", and the event manager (069) reaches the cues' input and output actions through
    /// <see cref="IIOActionProvider"/>.
    /// </summary>
    public sealed partial class CueManager : Singleton<CueManager>, IProjectItem, IIOActionProvider
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("CueManager");

        /// <summary>The automation menu's function groups (026 AutomationScreenGroups) name the navigator at Fixed 0 0.</summary>
        private const AssignerRegularity NavigatorRegularity = AssignerRegularity.Fixed;

        /// <summary>Fade and auto transition progress is worked out this often while a cue runs.</summary>
        private const int RunTickMilliseconds = 20;

        private readonly object m_lock = new object();
        private readonly object m_progressLock = new object();
        private readonly List<Cue> m_cues = new List<Cue>();
        private readonly Stack<int> m_firedCueIds = new Stack<int>();
        private readonly bool[] m_bypassInputActions = new bool[Cue.InputActionCount];
        private readonly bool[] m_bypassOutputActions = new bool[Cue.OutputActionCount];
        private Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> m_defaultCrossfade = CrossfadeFilter.Empty();
        private int m_nextUniqueId = 1;
        private int m_selectedCueId;
        private int m_currentCueId;
        private CueLockMode m_lockMode = CueLockMode.Unlocked;
        private bool m_goBypass, m_skipBypass, m_sceneIdBypass, m_transitionBypass, m_crossfadeBypass, m_groupEditBypass, m_groupEditAll, m_bypassTriggerTimes;
        private bool m_unsavedData;

        // The running cue: fired at m_runClock's start, fading over m_runFade seconds and, with m_runTransition above
        // 0, firing the next cue after that many seconds.
        private Cue m_runningCue;
        private Stopwatch m_runClock;
        private double m_runFade, m_runTransition;
        private CueNavigatorCrossfadeTransitionProgressValueEventArgs m_lastProgress;
        private Thread m_runThread;

        private readonly CueFunction m_displayFunction;
        private readonly CueFunction m_listFunction;
        private readonly CueFunction m_progressFunction;
        private readonly CueFunction m_selectedCrossfadeFunction;
        private readonly CueFunction m_defaultCrossfadeFunction;
        private readonly List<AssignerFunction> m_switchFunctions = new List<AssignerFunction>();

        /// <summary>Raised when the project is cleared, after the cue list has been emptied.</summary>
        public event EventHandler ProjectClearGpioClearTempBodge;

        public CueManager()
        {
            Client client = PRIRORA.ProjectLib.Project.Instance.Client;
            client.AddProjectItem(this);
            client.AddDataContractLz4Serialization(this, new List<Type> { typeof(CueListMemento), typeof(CueMemento) });

            m_displayFunction = new CueFunction("Cue Navigator Display", NavigatorRegularity, CollateNavigator(), HandleCueCommand);
            m_listFunction = new CueFunction("Cue Navigator List", NavigatorRegularity, CollateCueList(), HandleCueCommand);
            // 196's cue navigator display assigns its progress control here.
            m_progressFunction = new CueFunction("Cue Navigator Progress", AssignerRegularity.VirtualRegularSecondAssigner, null, null);
            m_selectedCrossfadeFunction = new CueFunction("Selected Cue Crossfade Filter", NavigatorRegularity, null, e => SetCrossfadeFilter(e, false));
            m_defaultCrossfadeFunction = new CueFunction("Default Crossfade Filter", NavigatorRegularity,
                new CrossfadeFilterValueEventArgs(CrossfadeFilter.Empty()), e => SetCrossfadeFilter(e, true));

            AddSwitch("Cue Navigator New", new[] { "New", "New Cue" }, NewCue);
            AddSwitch("Cue Navigator Up", new[] { "Up" }, () => MoveSelection(-1));
            AddSwitch("Cue Navigator Down", new[] { "Down" }, () => MoveSelection(+1));
            AddSwitch("Cue Navigator Home", new[] { "Home" }, SelectHome);
            AddSwitch("Cue Navigator Fire", new[] { "Go", "Fire" }, FireSelected);
            AddSwitch("Cue Navigator Undo Fire", new[] { "Undo", "Undo Fire" }, UndoFire);
            AddSwitch("Cue Navigator EnableAllInputs", new[] { "Arm", "Arm All Input Actions" }, () => SetAllBypasses(m_bypassInputActions, false));
            AddSwitch("Cue Navigator DisableAllInputs", new[] { "Disarm", "Disarm All Input Actions" }, () => SetAllBypasses(m_bypassInputActions, true));
            AddSwitch("Cue Navigator EnableAllOutputs", new[] { "Arm", "Arm All Output Actions" }, () => SetAllBypasses(m_bypassOutputActions, false));
            AddSwitch("Cue Navigator DisableAllOutputs", new[] { "Disarm", "Disarm All Output Actions" }, () => SetAllBypasses(m_bypassOutputActions, true));
        }

        private void AddSwitch(string name, string[] legends, Action action)
        {
            m_switchFunctions.Add(new EventTriggerSwitchAssignerFunction(name, NavigatorRegularity, 0, 0, legends, action, null, null, LedStatus.On));
        }

        /// <summary>Starts the thread that times the running cue's fade and auto transition.</summary>
        public void StartThreads()
        {
            lock (m_lock)
            {
                if (m_runThread != null)
                    return;
                m_runThread = new Thread(RunCues) { IsBackground = true, Name = "CueManager" };
                m_runThread.Start();
            }
        }

        #region Navigation

        private void NewCue()
        {
            lock (m_lock)
            {
                Cue selected = Find(m_selectedCueId);
                int index = selected == null ? m_cues.Count : m_cues.IndexOf(selected) + 1;
                Cue cue = CreateCue(m_nextUniqueId++);
                cue.Number = NumberAt(index);
                cue.Name = "Scene " + cue.Number;
                cue.Crossfade = CrossfadeFilter.Clone(m_defaultCrossfade);
                m_cues.Insert(index, cue);
                m_selectedCueId = cue.UniqueId;
                m_unsavedData = true;
            }
            UpdateDisplays();
        }

        /// <summary>
        /// The number of a cue put at an index: one on from the cue before when it goes last, else half way between
        /// its neighbours (a cue put between 3 and 4 is 3.5).
        /// </summary>
        private string NumberAt(int index)
        {
            double previous = index > 0 ? m_cues[index - 1].NumberValue : 0;
            double number = index < m_cues.Count ? (previous + m_cues[index].NumberValue) / 2 : Math.Floor(previous) + 1;
            return number.ToString("0.###", CultureInfo.InvariantCulture);
        }

        private void MoveSelection(int step)
        {
            lock (m_lock)
            {
                int index = m_cues.FindIndex(c => c.UniqueId == m_selectedCueId);
                for (int i = index + step; i >= 0 && i < m_cues.Count; i += step)
                {
                    if (Navigable(m_cues[i]))
                    {
                        m_selectedCueId = m_cues[i].UniqueId;
                        break;
                    }
                }
            }
            UpdateDisplays();
        }

        private void SelectHome()
        {
            lock (m_lock)
                m_selectedCueId = m_cues.FirstOrDefault(Navigable)?.UniqueId ?? 0;
            UpdateDisplays();
        }

        private void FireSelected()
        {
            int selected;
            lock (m_lock)
            {
                if (m_goBypass)
                    return;
                selected = m_selectedCueId;
            }
            FireCue(selected, true);
        }

        private void UndoFire()
        {
            int previous;
            lock (m_lock)
            {
                if (m_firedCueIds.Count == 0)
                    return;
                previous = m_firedCueIds.Pop();
            }
            FireCue(previous, false);
        }

        /// <summary>
        /// Fires a cue: it becomes the current cue, the selection moves on to the cue after it, its armed output
        /// actions fire (those of bypassed columns and with no fire point excepted) and its fade and auto transition
        /// start.
        /// </summary>
        private void FireCue(int uniqueId, bool recordUndo)
        {
            Cue cue;
            var bypass = new bool[Cue.OutputActionCount];
            lock (m_lock)
            {
                cue = Find(uniqueId);
                if (cue == null)
                    return;
                if (recordUndo && m_currentCueId != 0 && m_currentCueId != uniqueId)
                    m_firedCueIds.Push(m_currentCueId);
                m_currentCueId = cue.UniqueId;
                m_selectedCueId = NextCue(cue)?.UniqueId ?? cue.UniqueId;
                for (int i = 0; i < bypass.Length; i++)
                    bypass[i] = m_bypassOutputActions[i] || cue.OutputFirePoints[i] == CueOutputActionFirePoint.None;

                m_runningCue = cue;
                m_runClock = Stopwatch.StartNew();
                m_runFade = m_crossfadeBypass ? 0 : cue.CrossfadeTime;
                m_runTransition = m_transitionBypass ? 0 : cue.AutoTransitionSeconds;
                m_lastProgress = null;
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, "Firing cue {0} \"{1}\"", cue.Number, cue.Name);
            cue.OutputActions.FireAllActions(bypass);
            UpdateDisplays();
            TimeRunningCue();
        }

        /// <summary>The cue after a cue that navigation stops on; null when there is none.</summary>
        private Cue NextCue(Cue cue)
        {
            int index = m_cues.IndexOf(cue);
            return m_cues.Skip(index + 1).FirstOrDefault(Navigable);
        }

        private bool Navigable(Cue cue) => m_skipBypass || !cue.Skip;

        private void RunCues()
        {
            while (true)
            {
                Thread.Sleep(RunTickMilliseconds);
                try
                {
                    TimeRunningCue();
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Timing the running cue failed: {0}", e);
                }
            }
        }

        /// <summary>
        /// Works out the running cue's fade and auto transition progress from the time since it fired and shows it;
        /// a finished auto transition fires the next cue.
        /// </summary>
        private void TimeRunningCue()
        {
            CueNavigatorCrossfadeTransitionProgressValueEventArgs progress = null;
            int fireNext = 0;
            // The run thread and a fired cue both come here: the progress is sent in the order it is worked out.
            lock (m_progressLock)
            {
                lock (m_lock)
                {
                    Cue cue = m_runningCue;
                    if (cue == null)
                        return;
                    double elapsed = m_runClock.Elapsed.TotalSeconds;
                    double crossfade = m_runFade > 0 ? Math.Min(1, elapsed / m_runFade) : 1;
                    double transition = m_runTransition > 0 ? Math.Min(1, elapsed / m_runTransition) : 0;
                    if (m_lastProgress == null || m_lastProgress.CrossfadeProgress != crossfade || m_lastProgress.TransitionProgress != transition)
                        progress = m_lastProgress = new CueNavigatorCrossfadeTransitionProgressValueEventArgs(cue.UniqueId, crossfade, transition);
                    if (crossfade >= 1 && (m_runTransition <= 0 || transition >= 1))
                    {
                        m_runningCue = null;
                        if (m_runTransition > 0)
                            fireNext = NextCue(cue)?.UniqueId ?? 0;
                    }
                }
                if (progress != null)
                    m_progressFunction.SendToDisplays(progress);
            }
            if (fireNext != 0)
                FireCue(fireNext, true);
        }

        #endregion

        #region Cue commands

        /// <summary>The commands the cue navigator's display (196) sends about one cue or all of them.</summary>
        private void HandleCueCommand(ValueEventArgs e)
        {
            if (e is FireCueValueEventArgs fire)
            {
                FireCue(fire.UniqueId, true);
                return;
            }
            lock (m_lock)
            {
                if (e is CueCmdValueEventArgs command)
                    HandleCommand(command);
                else if (e is AllCueCmdValueEventArgs allCommand)
                    HandleAllCueCommand(allCommand);
                else
                    return;
                m_unsavedData = true;
            }
            UpdateDisplays();
        }

        private void HandleCommand(CueCmdValueEventArgs command)
        {
            switch (command)
            {
                case DuplicateCueValueEventArgs duplicate:
                    Duplicate(duplicate.CuesToCopy, duplicate.InsertAtId);
                    return;
                case MoveCueValueEventArgs move:
                    Move(move.CuesToMove, move.InsertAtId);
                    return;
            }

            Cue cue = Find(command.UniqueId);
            if (cue == null)
                return;
            switch (command)
            {
                case SelectCueValueEventArgs _:
                    m_selectedCueId = cue.UniqueId;
                    return;
                case SetCueLockedValueEventArgs locked:
                    cue.Locked = locked.Locked;
                    return;
            }
            if (!CanEdit(cue))
                return;
            switch (command)
            {
                case DeleteCueValueEventArgs _:
                    Delete(cue);
                    break;
                case SetCueNameValueEventArgs name:
                    cue.Name = name.NewName;
                    break;
                case SetCueNotesValueEventArgs notes:
                    cue.Notes = notes.NewNotes ?? string.Empty;
                    break;
                case SetCueNumberValueEventArgs number:
                    cue.Number = number.NewNumber;
                    break;
                case SetCueSkipValueEventArgs skip:
                    cue.Skip = skip.Skip;
                    break;
                case SetCueGroupValueEventArgs group:
                    cue.GroupId = group.GroupId ?? new CueGroupId(0);
                    break;
                case SetCueTransitionTimeValueEventArgs transition:
                    cue.AutoTransitionTime = transition.AutoTransitionTime;
                    break;
                case SetOutputActionFirePointValueEventArgs firePoint:
                    if (firePoint.OutputActionIndex >= 0 && firePoint.OutputActionIndex < Cue.OutputActionCount)
                        cue.OutputFirePoints[firePoint.OutputActionIndex] = firePoint.FirePoint;
                    break;
                case InputActionCmdEventArgs input:
                    ConfigureInputAction(cue, input.InputActionIndex, input.Data);
                    break;
                case OutputActionCmdEventArgs output:
                    ConfigureOutputAction(cue, output.OutputActionIndex, output.Data);
                    break;
            }
        }

        private void HandleAllCueCommand(AllCueCmdValueEventArgs command)
        {
            switch (command)
            {
                case SetGoBypassValueEventArgs go: m_goBypass = go.GoBypass; break;
                case SetSkipBypassValueEventArgs skip: m_skipBypass = skip.SkipBypass; break;
                case SetSkipAllValueEventArgs skipAll:
                    foreach (Cue cue in m_cues.Where(CanEdit))
                        cue.Skip = skipAll.Skip;
                    break;
                case SetTransitionBypassValueEventArgs transition: m_transitionBypass = transition.TransitionBypass; break;
                case SetCrossfadeBypassValueEventArgs crossfade: m_crossfadeBypass = crossfade.CrossfadeBypass; break;
                case SetGroupEditBypassValueEventArgs groupEdit: m_groupEditBypass = groupEdit.GroupEditBypass; break;
                case SetGroupEditAllValueEventArgs groupEditAll: m_groupEditAll = groupEditAll.GroupEditAll; break;
                case SetSceneIdBypassValueEventArgs sceneId: m_sceneIdBypass = sceneId.SceneIdBypass; break;
                case SetLockModeValueEventArgs lockMode: m_lockMode = lockMode.LockMode; break;
                // The navigator sends input columns as the menu numbers them: 0 the trigger times, 1 on the input
                // actions, -1 all input actions; output columns 1 on, -1 all.
                case SetSkipInputActionColumnEventArgs input:
                    if (input.ColumnIndex == 0)
                        m_bypassTriggerTimes = input.Skip;
                    else
                        SetBypass(m_bypassInputActions, input.ColumnIndex, input.Skip);
                    break;
                case SetSkipOutputActionColumnEventArgs output:
                    SetBypass(m_bypassOutputActions, output.ColumnIndex, output.Skip);
                    break;
            }
        }

        private static void SetBypass(bool[] bypasses, int column, bool skip)
        {
            if (column == -1)
            {
                for (int i = 0; i < bypasses.Length; i++)
                    bypasses[i] = skip;
            }
            else if (column >= 1 && column <= bypasses.Length)
            {
                bypasses[column - 1] = skip;
            }
        }

        private void SetAllBypasses(bool[] bypasses, bool bypass)
        {
            lock (m_lock)
            {
                SetBypass(bypasses, -1, bypass);
                m_unsavedData = true;
            }
            UpdateDisplays();
        }

        /// <summary>Unlocked: a cue that is not locked; lock all: none; edit all: every cue.</summary>
        private bool CanEdit(Cue cue) =>
            m_lockMode == CueLockMode.EditAll || m_lockMode == CueLockMode.Unlocked && !cue.Locked;

        private void Delete(Cue cue)
        {
            int index = m_cues.IndexOf(cue);
            m_cues.RemoveAt(index);
            if (m_selectedCueId == cue.UniqueId)
                m_selectedCueId = m_cues.Count == 0 ? 0 : m_cues[Math.Min(index, m_cues.Count - 1)].UniqueId;
            if (m_currentCueId == cue.UniqueId)
                m_currentCueId = 0;
            if (m_runningCue == cue)
                m_runningCue = null;
            cue.Dispose();
        }

        /// <summary>Copies of the listed cues, in list order, go before the cue of insertAtId (at the end for none).</summary>
        private void Duplicate(List<int> cueIds, int? insertAtId)
        {
            List<Cue> sources = m_cues.Where(c => cueIds != null && cueIds.Contains(c.UniqueId)).ToList();
            int index = InsertIndex(insertAtId);
            foreach (Cue source in sources)
            {
                Cue copy = CreateCue(m_nextUniqueId++);
                copy.CopySettingsFrom(source.CreateMemento());
                m_cues.Insert(index++, copy);
            }
        }

        /// <summary>The listed cues, in list order, move before the cue of insertAtId (to the end for none).</summary>
        private void Move(List<int> cueIds, int? insertAtId)
        {
            List<Cue> moving = m_cues.Where(c => cueIds != null && cueIds.Contains(c.UniqueId) && CanEdit(c)).ToList();
            if (insertAtId.HasValue && moving.Any(c => c.UniqueId == insertAtId.Value))
                return;
            foreach (Cue cue in moving)
                m_cues.Remove(cue);
            m_cues.InsertRange(InsertIndex(insertAtId), moving);
        }

        private int InsertIndex(int? insertAtId)
        {
            int index = insertAtId.HasValue ? m_cues.FindIndex(c => c.UniqueId == insertAtId.Value) : -1;
            return index < 0 ? m_cues.Count : index;
        }

        /// <summary>
        /// Index 0 is the cue's timecode trigger; 1 on are its input actions (as the automation menu numbers them).
        /// </summary>
        private void ConfigureInputAction(Cue cue, int index, InputActionCmdData data)
        {
            if (index == 0)
            {
                TimecodeInputActionEventArgs trigger = cue.TriggerTime;
                switch (data)
                {
                    case InputActionCmdDataSet set when set.InputAction is TimecodeInputActionEventArgs time:
                        cue.TriggerTime = time;
                        break;
                    case InputActionCmdDataDelete _:
                        cue.TriggerTime = null;
                        break;
                    case InputActionCmdDataSetEnabled enabled when trigger != null:
                        cue.TriggerTime = new TimecodeInputActionEventArgs(trigger.Timecode, enabled.Enabled, trigger.OneShot);
                        break;
                    case InputActionCmdDataSetOneShot oneShot when trigger != null:
                        cue.TriggerTime = new TimecodeInputActionEventArgs(trigger.Timecode, trigger.Armed, oneShot.OneShot);
                        break;
                }
                return;
            }

            int slot = index - 1;
            if (slot < 0 || slot >= Cue.InputActionCount)
                return;
            try
            {
                switch (data)
                {
                    case InputActionCmdDataSet set:
                        cue.InputActions.ConfigureAction(slot, set.InputAction);
                        break;
                    case InputActionCmdDataDelete _:
                        cue.InputActions.DeconfigureAction(slot);
                        break;
                    case InputActionCmdDataSetEnabled enabled when cue.InputActions.GetAction(slot) != null:
                        cue.InputActions.GetAction(slot).Armed = enabled.Enabled;
                        break;
                    case InputActionCmdDataSetOneShot oneShot when cue.InputActions.GetAction(slot) != null:
                        cue.InputActions.GetAction(slot).OneShot = oneShot.OneShot;
                        break;
                }
            }
            catch (NotSupportedException e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Input action {0} of cue {1} not set: {2}", index, cue.Number, e.Message);
            }
        }

        private void ConfigureOutputAction(Cue cue, int slot, OutputActionCmdData data)
        {
            if (slot < 0 || slot >= Cue.OutputActionCount)
                return;
            try
            {
                switch (data)
                {
                    case OutputActionCmdDataSet set:
                        cue.OutputActions.ConfigureAction(slot, set.OutputAction);
                        break;
                    case OutputActionCmdDataDelete _:
                        cue.OutputActions.DeconfigureAction(slot);
                        break;
                    case OutputActionCmdDataSetEnabled enabled when cue.OutputActions.GetAction(slot) != null:
                        cue.OutputActions.GetAction(slot).Armed = enabled.Enabled;
                        break;
                    case OutputActionCmdDataSetOneShot oneShot when cue.OutputActions.GetAction(slot) != null:
                        cue.OutputActions.GetAction(slot).OneShot = oneShot.OneShot;
                        break;
                }
            }
            catch (NotSupportedException e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Output action {0} of cue {1} not set: {2}", slot, cue.Number, e.Message);
            }
        }

        /// <summary>
        /// Sets a cell of the selected cue's crossfade filter (and, as the update mode says, of its group's cues or of
        /// every cue), or of the filter new cues take.
        /// </summary>
        private void SetCrossfadeFilter(ValueEventArgs e, bool defaultFilter)
        {
            var set = e as SetCrossfadeFilterValueEventArgs;
            if (set?.Item == null || set.Settings == null)
                return;
            lock (m_lock)
            {
                if (defaultFilter)
                {
                    CrossfadeFilter.Set(m_defaultCrossfade, set.Item, set.Settings);
                }
                else
                {
                    Cue selected = Find(m_selectedCueId);
                    if (selected == null)
                        return;
                    IEnumerable<Cue> cues;
                    if (set.UpdateMode == FilterUpdateMode.AllScenes)
                        cues = m_cues;
                    else if (set.UpdateMode == FilterUpdateMode.GroupScenes && selected.GroupId.InGroup)
                        cues = m_cues.Where(c => c.GroupId.GroupId == selected.GroupId.GroupId);
                    else
                        cues = new[] { selected };
                    foreach (Cue cue in cues.Where(CanEdit))
                        CrossfadeFilter.Set(cue.Crossfade, set.Item, set.Settings);
                }
                m_unsavedData = true;
            }
            UpdateDisplays();
        }

        #endregion

        #region Cues and displays

        private Cue CreateCue(int uniqueId)
        {
            Cue cue = null;
            cue = new Cue(uniqueId, (sender, args) => InputActionFired(cue, sender as InputAction));
            return cue;
        }

        /// <summary>An armed input action of a cue fires the cue, unless its column is bypassed.</summary>
        private void InputActionFired(Cue cue, InputAction action)
        {
            lock (m_lock)
            {
                for (int slot = 0; slot < Cue.InputActionCount; slot++)
                {
                    if (cue.InputActions.GetAction(slot) == action && m_bypassInputActions[slot])
                        return;
                }
            }
            FireCue(cue.UniqueId, true);
        }

        private Cue Find(int uniqueId) => m_cues.FirstOrDefault(c => c.UniqueId == uniqueId);

        private void UpdateDisplays()
        {
            CueNavigatorValueEventArgs navigator;
            CueListValueEventArgs list;
            CrossfadeFilterValueEventArgs selectedCrossfade = null, defaultCrossfade;
            lock (m_lock)
            {
                navigator = CollateNavigator();
                list = CollateCueList();
                Cue selected = Find(m_selectedCueId);
                if (selected != null)
                    selectedCrossfade = new CrossfadeFilterValueEventArgs(CrossfadeFilter.Clone(selected.Crossfade), selected.UniqueId);
                defaultCrossfade = new CrossfadeFilterValueEventArgs(CrossfadeFilter.Clone(m_defaultCrossfade));
            }
            m_displayFunction.SendToDisplays(navigator);
            m_listFunction.SendToDisplays(list);
            if (selectedCrossfade != null)
                m_selectedCrossfadeFunction.SendToDisplays(selectedCrossfade);
            m_defaultCrossfadeFunction.SendToDisplays(defaultCrossfade);
        }

        private CueNavigatorValueEventArgs CollateNavigator()
        {
            Cue current = Find(m_currentCueId);
            Cue next = current == null ? m_cues.FirstOrDefault(Navigable) : NextCue(current);
            return new CueNavigatorValueEventArgs
            {
                CueList = m_cues.Select(c => c.ToValueEventArgs()).ToList(),
                SkipBypass = m_skipBypass,
                SelectedCueId = m_selectedCueId,
                CurrentCueId = m_currentCueId,
                NextCueId = next?.UniqueId ?? 0,
                LockMode = m_lockMode,
                GoBypass = m_goBypass,
                SceneIdBypass = m_sceneIdBypass,
                AllSkipped = m_cues.Count > 0 && m_cues.All(c => c.Skip),
                TransitionBypass = m_transitionBypass,
                CrossfadeBypass = m_crossfadeBypass,
                GroupEditBypass = m_groupEditBypass,
                GroupEditAll = m_groupEditAll,
                BypassInputActions = (bool[])m_bypassInputActions.Clone(),
                BypassOutputActions = (bool[])m_bypassOutputActions.Clone(),
                BypassTriggerTimes = m_bypassTriggerTimes,
            };
        }

        private CueListValueEventArgs CollateCueList() =>
            new CueListValueEventArgs { CueList = m_cues.Select(c => c.ToValueEventArgs()).ToList() };

        #endregion

        #region IIOActionProvider

        public MultiInputActionsConfiguration GetInputActions(int cueUniqueId)
        {
            lock (m_lock)
                return Find(cueUniqueId)?.InputActions;
        }

        public InputAction FindInputAction(int cueUniqueId, int actionIndex)
        {
            MultiInputActionsConfiguration actions = GetInputActions(cueUniqueId);
            return actions != null && actionIndex >= 0 && actionIndex < actions.ActionCount ? actions.GetAction(actionIndex) : null;
        }

        public MultiOutputActionsConfiguration GetOutputActions(int cueUniqueId)
        {
            lock (m_lock)
                return Find(cueUniqueId)?.OutputActions;
        }

        public OutputAction FindOutputAction(int cueUniqueId, int actionIndex)
        {
            MultiOutputActionsConfiguration actions = GetOutputActions(cueUniqueId);
            return actions != null && actionIndex >= 0 && actionIndex < actions.ActionCount ? actions.GetAction(actionIndex) : null;
        }

        #endregion

        #region IProjectItem

        string IProjectItem.Name() => "Cue List";

        string IProjectItem.FileName() => "CueList";

        int IProjectItem.DataMajorVersion() => 1;

        int IProjectItem.DataMinorVersion() => 0;

        bool IProjectItem.CheckValidDataVersion(int major) => major <= 1;

        void IProjectItem.Save(out ProjectItemMemento itemMemento)
        {
            IProjectItem item = this;
            CueListMemento memento;
            lock (m_lock)
            {
                memento = new CueListMemento
                {
                    Cues = m_cues.Select(c => c.CreateMemento()).ToList(),
                    NextUniqueId = m_nextUniqueId,
                    SelectedCueId = m_selectedCueId,
                    LockMode = m_lockMode,
                    SkipBypass = m_skipBypass,
                    GoBypass = m_goBypass,
                    TransitionBypass = m_transitionBypass,
                    CrossfadeBypass = m_crossfadeBypass,
                    BypassInputActions = (bool[])m_bypassInputActions.Clone(),
                    BypassOutputActions = (bool[])m_bypassOutputActions.Clone(),
                    BypassTriggerTimes = m_bypassTriggerTimes,
                    DefaultCrossfade = CrossfadeFilter.Clone(m_defaultCrossfade),
                };
            }
            itemMemento = new ProjectItemMemento(memento, item.Name(), item.FileName(), item.DataMajorVersion(), item.DataMinorVersion(), item.UnsavedData());
        }

        void IProjectItem.Load(ProjectItemMemento itemMemento)
        {
            if (!(itemMemento?.Memento is CueListMemento memento))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "No project data for the cue list");
                return;
            }
            lock (m_lock)
            {
                ClearCues();
                foreach (CueMemento cueMemento in memento.Cues ?? new List<CueMemento>())
                {
                    Cue cue = CreateCue(cueMemento.UniqueId);
                    cue.CopySettingsFrom(cueMemento);
                    m_cues.Add(cue);
                }
                m_nextUniqueId = Math.Max(memento.NextUniqueId, m_cues.Select(c => c.UniqueId + 1).DefaultIfEmpty(1).Max());
                m_selectedCueId = memento.SelectedCueId;
                m_lockMode = memento.LockMode;
                m_skipBypass = memento.SkipBypass;
                m_goBypass = memento.GoBypass;
                m_transitionBypass = memento.TransitionBypass;
                m_crossfadeBypass = memento.CrossfadeBypass;
                Array.Copy(memento.BypassInputActions ?? new bool[0], m_bypassInputActions, Math.Min(m_bypassInputActions.Length, memento.BypassInputActions?.Length ?? 0));
                Array.Copy(memento.BypassOutputActions ?? new bool[0], m_bypassOutputActions, Math.Min(m_bypassOutputActions.Length, memento.BypassOutputActions?.Length ?? 0));
                m_bypassTriggerTimes = memento.BypassTriggerTimes;
                m_defaultCrossfade = CrossfadeFilter.Clone(memento.DefaultCrossfade);
                m_unsavedData = false;
            }
            UpdateDisplays();
        }

        void IProjectItem.Clear()
        {
            lock (m_lock)
            {
                ClearCues();
                m_nextUniqueId = 1;
                m_lockMode = CueLockMode.Unlocked;
                m_goBypass = m_skipBypass = m_sceneIdBypass = m_transitionBypass = m_crossfadeBypass = false;
                m_groupEditBypass = m_groupEditAll = m_bypassTriggerTimes = false;
                Array.Clear(m_bypassInputActions, 0, m_bypassInputActions.Length);
                Array.Clear(m_bypassOutputActions, 0, m_bypassOutputActions.Length);
                m_defaultCrossfade = CrossfadeFilter.Empty();
                m_unsavedData = false;
            }
            UpdateDisplays();
            ProjectClearGpioClearTempBodge?.Invoke(this, EventArgs.Empty);
        }

        private void ClearCues()
        {
            foreach (Cue cue in m_cues)
                cue.Dispose();
            m_cues.Clear();
            m_firedCueIds.Clear();
            m_selectedCueId = m_currentCueId = 0;
            m_runningCue = null;
        }

        bool IProjectItem.UnsavedData()
        {
            lock (m_lock)
                return m_unsavedData;
        }

        void IProjectItem.ClearUnsavedDataFlag()
        {
            lock (m_lock)
                m_unsavedData = false;
        }

        void IProjectItem.WaitForLoadCompletion() { }

        void IProjectItem.SafeShutdown() { }

        void IProjectItem.WaitForSafeShutdownCompletion() { }

        /// <summary>The cue list as it is saved into the show file.</summary>
        [DataContract]
        public sealed class CueListMemento : ProjectMemento
        {
            [DataMember] public List<CueMemento> Cues { get; set; }
            [DataMember] public int NextUniqueId { get; set; }
            [DataMember] public int SelectedCueId { get; set; }
            [DataMember] public CueLockMode LockMode { get; set; }
            [DataMember] public bool SkipBypass { get; set; }
            [DataMember] public bool GoBypass { get; set; }
            [DataMember] public bool TransitionBypass { get; set; }
            [DataMember] public bool CrossfadeBypass { get; set; }
            [DataMember] public bool[] BypassInputActions { get; set; }
            [DataMember] public bool[] BypassOutputActions { get; set; }
            [DataMember] public bool BypassTriggerTimes { get; set; }
            [DataMember] public Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> DefaultCrossfade { get; set; }
        }

        #endregion

        /// <summary>A cue manager function of regular and index 0: it shows what it is sent and hands its input on.</summary>
        private sealed class CueFunction : AssignerFunction
        {
            private readonly Action<ValueEventArgs> m_input;

            public CueFunction(string name, AssignerRegularity regularity, ValueEventArgs initialValue, Action<ValueEventArgs> input)
                : base(name, regularity, 0, 0, DisplayAs.Text, initialValue,
                       input == null ? InputValidity.InputInvalid : InputValidity.InputValid, OutputValidity.OutputValid, DisplayUnits.None)
            {
                m_input = input;
            }

            protected override void Input(ValueEventArgs e)
            {
                m_input?.Invoke(e);
            }
        }
    }
}
