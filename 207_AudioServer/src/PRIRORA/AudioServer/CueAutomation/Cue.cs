using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.IOActionManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.TalbeVik.InputActionLib;

namespace PRIRORA.AudioServer.CueAutomation
{
    /// <summary>
    /// One cue of the cue list: its number, scene name and notes, its skip and lock, its edit group, its crossfade
    /// filter (whose longest cell is the cue's fade time), its auto transition, its timecode trigger, and its input
    /// and output actions.
    /// </summary>
    internal sealed class Cue : IDisposable
    {
        /// <summary>The input and output action slots of a cue (the automation menu's columns, 015).</summary>
        public const int InputActionCount = 3;
        public const int OutputActionCount = 9;

        public Cue(int uniqueId, InputAction.FireHandler inputActionFired)
        {
            UniqueId = uniqueId;
            InputActions = new MultiInputActionsConfiguration(InputActionCount, inputActionFired);
            OutputActions = new MultiOutputActionsConfiguration(OutputActionCount);
        }

        public int UniqueId { get; }
        public string Number { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; } = string.Empty;
        public bool Skip { get; set; }
        public bool Locked { get; set; }
        public CueGroupId GroupId { get; set; } = new CueGroupId(0);
        public Timecode AutoTransitionTime { get; set; }
        public TimecodeInputActionEventArgs TriggerTime { get; set; }
        public Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> Crossfade { get; set; } = CrossfadeFilter.Empty();
        public CueOutputActionFirePoint[] OutputFirePoints { get; } = new CueOutputActionFirePoint[OutputActionCount];
        public MultiInputActionsConfiguration InputActions { get; }
        public MultiOutputActionsConfiguration OutputActions { get; }

        /// <summary>The fade time in seconds: when the last cell of the crossfade filter has finished.</summary>
        public double CrossfadeTime => CrossfadeFilter.Duration(Crossfade);

        /// <summary>The time in seconds from the cue's fire to the auto transition to the next cue; 0 for none.</summary>
        public double AutoTransitionSeconds =>
            AutoTransitionTime?.FrameRate == null ? 0 : AutoTransitionTime.FrameNumber / AutoTransitionTime.FrameRate.AsDouble();

        public double NumberValue =>
            double.TryParse(Number, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0;

        public CueValueEventArgs ToValueEventArgs()
        {
            var args = new CueValueEventArgs
            {
                UniqueId = UniqueId,
                RoutingId = UniqueId,
                CueNumber = Number,
                SceneName = Name,
                Notes = Notes,
                Skip = Skip,
                Locked = Locked,
                GroupId = new CueGroupId(GroupId.GroupId),
                CrossfadeTime = CrossfadeTime,
                AutoTransitionTime = AutoTransitionTime,
                TriggerTime = TriggerTime,
            };
            List<InputActionEventArgs> inputs = InputActions.Settings;
            for (int i = 0; i < inputs.Count; i++)
                if (inputs[i] != null)
                    args.InputActions[i] = inputs[i];
            List<OutputActionEventArgs> outputs = OutputActions.Settings;
            for (int i = 0; i < outputs.Count; i++)
                if (outputs[i] != null)
                    args.OutputActions[i] = outputs[i];
            return args;
        }

        /// <summary>Takes every setting of another cue (a duplicate, or a cue loaded from its memento).</summary>
        public void CopySettingsFrom(CueMemento memento)
        {
            Number = memento.Number;
            Name = memento.Name;
            Notes = memento.Notes ?? string.Empty;
            Skip = memento.Skip;
            Locked = memento.Locked;
            GroupId = new CueGroupId(memento.GroupId);
            AutoTransitionTime = memento.AutoTransitionTime;
            TriggerTime = memento.TriggerTime;
            Crossfade = CrossfadeFilter.Clone(memento.Crossfade);
            for (int i = 0; i < OutputActionCount && i < (memento.OutputFirePoints?.Length ?? 0); i++)
                OutputFirePoints[i] = memento.OutputFirePoints[i];
            for (int i = 0; i < InputActionCount && i < (memento.InputActions?.Count ?? 0); i++)
                if (memento.InputActions[i] != null)
                    InputActions.ConfigureAction(i, memento.InputActions[i]);
            for (int i = 0; i < OutputActionCount && i < (memento.OutputActions?.Count ?? 0); i++)
                if (memento.OutputActions[i] != null)
                    OutputActions.ConfigureAction(i, memento.OutputActions[i]);
        }

        public CueMemento CreateMemento() => new CueMemento
        {
            UniqueId = UniqueId,
            Number = Number,
            Name = Name,
            Notes = Notes,
            Skip = Skip,
            Locked = Locked,
            GroupId = GroupId.GroupId,
            AutoTransitionTime = AutoTransitionTime,
            TriggerTime = TriggerTime,
            Crossfade = CrossfadeFilter.Clone(Crossfade),
            OutputFirePoints = (CueOutputActionFirePoint[])OutputFirePoints.Clone(),
            InputActions = InputActions.Settings,
            OutputActions = OutputActions.Settings,
        };

        public void Dispose()
        {
            InputActions.Dispose();
            OutputActions.Dispose();
        }
    }

    /// <summary>A cue as the cue list saves it into the show file.</summary>
    [DataContract]
    public sealed class CueMemento
    {
        [DataMember] public int UniqueId { get; set; }
        [DataMember] public string Number { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Notes { get; set; }
        [DataMember] public bool Skip { get; set; }
        [DataMember] public bool Locked { get; set; }
        [DataMember] public int GroupId { get; set; }
        [DataMember] public Timecode AutoTransitionTime { get; set; }
        [DataMember] public TimecodeInputActionEventArgs TriggerTime { get; set; }
        [DataMember] public Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> Crossfade { get; set; }
        [DataMember] public CueOutputActionFirePoint[] OutputFirePoints { get; set; }
        [DataMember] public List<InputActionEventArgs> InputActions { get; set; }
        [DataMember] public List<OutputActionEventArgs> OutputActions { get; set; }
    }

    /// <summary>
    /// A crossfade filter: the crossfade settings of each cell (a section of a regular of a regularity).
    /// </summary>
    internal static class CrossfadeFilter
    {
        public static Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> Empty() =>
            new Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>>();

        public static Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> Clone(
            Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> filter)
        {
            var clone = Empty();
            if (filter == null)
                return clone;
            foreach (var regularity in filter)
            {
                var sections = new Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>();
                foreach (var section in regularity.Value)
                    sections[section.Key] = section.Value.ToDictionary(cell => cell.Key, cell => Copy(cell.Value));
                clone[regularity.Key] = sections;
            }
            return clone;
        }

        /// <summary>Sets a cell; an item with no regular sets that section of every regular of the regularity.</summary>
        public static void Set(Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> filter,
            FilterUpdateItem item, CrossfadeSettings settings)
        {
            if (!filter.TryGetValue(item.Regularity, out var sections))
                filter[item.Regularity] = sections = new Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>();
            if (!sections.TryGetValue(item.Section, out var cells))
                sections[item.Section] = cells = new Dictionary<int, CrossfadeSettings>();
            IEnumerable<int> regulars = item.Regular.HasValue ? new[] { item.Regular.Value } : AssignerRegularityHelper.AllRegulars(item.Regularity);
            foreach (int regular in regulars)
                cells[regular] = Copy(settings);
        }

        public static double Duration(Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> filter) =>
            filter.Values.SelectMany(sections => sections.Values).SelectMany(cells => cells.Values)
                  .Select(cell => cell.StartTime + cell.Duration).DefaultIfEmpty(0).Max();

        private static CrossfadeSettings Copy(CrossfadeSettings settings) =>
            new CrossfadeSettings { StartTime = settings.StartTime, Duration = settings.Duration, SwitchAt = settings.SwitchAt };
    }
}
