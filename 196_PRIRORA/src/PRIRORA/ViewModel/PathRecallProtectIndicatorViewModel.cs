/*
 * Shows which automation sections are recall-protected, using the most recent protect map received
 * as display arguments. Each per-section flag is true only when a map has arrived, the output is
 * VALID and that section's entry is true. Four combined flags OR pairs of sections together. When
 * a new map arrives, it is compared with the previous one and PropertyChanged is raised only for
 * sections that changed and for the combined flags that depend on them. A change in output
 * validity re-raises every protectable section and all four combined flags. Notifications are
 * named section + "RecallProtected", so enum names must match the property prefixes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel
{
    public class PathRecallProtectIndicatorViewModel : AssignerControlViewModel
    {
        /// <summary>
        /// Holds the last non-null map and stays null until the first one arrives, which makes
        /// every getter return false.
        /// </summary>
        private IDictionary<AutoSection, bool> _last;

        public PathRecallProtectIndicatorViewModel()
        {
            // Validity is part of every getter, so a validity change has to be announced even when
            // the map is unchanged.
            OutputValidityChanged += DoOnOutputValidityChanged;
        }

        public bool FaderRecallProtected => GetValid(AutoSection.Fader);
        public bool Fader2RecallProtected => GetValid(AutoSection.Fader2);
        public bool InputRecallProtected => GetValid(AutoSection.Input);
        public bool PathMuteRecallProtected => GetValid(AutoSection.PathMute);
        public bool PanningRecallProtected => GetValid(AutoSection.Panning);
        public bool Dynamics1RecallProtected => GetValid(AutoSection.Dynamics1);
        public bool Dynamics2RecallProtected => GetValid(AutoSection.Dynamics2);

        public bool DelayRecallProtected => GetValid(AutoSection.Delay);
        public bool EQRecallProtected => GetValid(AutoSection.EQ);
        public bool FilterRecallProtected => GetValid(AutoSection.Filter);
        public bool AllPassFilterRecallProtected => GetValid(AutoSection.AllPassFilter);
        public bool CompressorRecallProtected => GetValid(AutoSection.Compressor);
        public bool GateRecallProtected => GetValid(AutoSection.Gate);

        public bool CompGateRecallProtected => CompressorRecallProtected || GateRecallProtected;
        public bool EQFilterRecallProtected => EQRecallProtected || FilterRecallProtected;
        public bool DelayAllPassRecallProtected => DelayRecallProtected || AllPassFilterRecallProtected;
        public bool FaderPathMuteRecallProtected => FaderRecallProtected || PathMuteRecallProtected;

        private void DoOnOutputValidityChanged(object sender, EventArgs e)
        {
            foreach (var section in Enum.GetValues(typeof(AutoSection)).Cast<AutoSection>().Where(x => AutoSectionHelper.AutomationRecallProtectable(x)))
            {
                // This relies on the enum name forming the property name, so AutoSection.Fader
                // becomes "FaderRecallProtected".
                OnPropertyChanged(section + "RecallProtected");
            }

            // The combined flags are raised unconditionally here, unlike the diffing done in
            // FilterUpdated.
            OnPropertyChanged("FaderPathMuteRecallProtected");
            OnPropertyChanged("EQFilterRecallProtected");
            OnPropertyChanged("DelayAllPassRecallProtected");
            OnPropertyChanged("CompGateRecallProtected");
        }

        protected override void ApplyDisplayArgs(ValueEventArgs valueEventArgs)
        {
            // Display arguments of any other type are ignored.
            if (valueEventArgs is RecallProtectFilterValueEventArgs filterArgs)
            {
                FilterUpdated(filterArgs);
            }
        }

        private void FilterUpdated(RecallProtectFilterValueEventArgs filterArgs)
        {
            var changed = new List<string>(Enum.GetValues(typeof(AutoSection)).Length);
            // A null map changes nothing: _last is kept and no notification is raised.
            if (filterArgs.RecallProtectFilter == null)
            {
                return;
            }
            // On the first map, every protectable section is reported as changed whatever its
            // value.
            if (_last == null)
            {
                changed.AddRange(Enum.GetValues(typeof(AutoSection))
                    .Cast<AutoSection>()
                    .Where(AutoSectionHelper.AutomationRecallProtectable)
                    .Select(section => section + "RecallProtected"));
            }
            else
            {
                foreach (var section in Enum.GetValues(typeof(AutoSection))
                    .Cast<AutoSection>()
                    .Where(AutoSectionHelper.AutomationRecallProtectable))
                {
                    // A missing key reads as false, so an absent entry and a false entry count as
                    // equal; for example, an old {Gate: true} against a new {} marks Gate as
                    // changed.
                    filterArgs.RecallProtectFilter.TryGetValue(section, out var newValue);
                    _last.TryGetValue(section, out var oldValue);
                    if (oldValue != newValue)
                    {
                        changed.Add(section + "RecallProtected");
                    }
                }
            }

            // Each combined flag is added when either of its two sections changed; if only Gate
            // changed, CompGateRecallProtected is added.
            if (changed.Contains("FaderRecallProtected") || changed.Contains("PathMuteRecallProtected"))
            {
                changed.Add("FaderPathMuteRecallProtected");
            }
            if (changed.Contains("EQRecallProtected") || changed.Contains("FilterRecallProtected"))
            {
                changed.Add("EQFilterRecallProtected");
            }
            if (changed.Contains("DelayRecallProtected") || changed.Contains("AllPassFilterRecallProtected"))
            {
                changed.Add("DelayAllPassRecallProtected");
            }
            if (changed.Contains("CompressorRecallProtected") || changed.Contains("GateRecallProtected"))
            {
                changed.Add("CompGateRecallProtected");
            }

            // The map is stored before any notification is raised, so handlers that read the
            // getters see the new values.
            _last = filterArgs.RecallProtectFilter;
            foreach (var value in changed)
            {
                OnPropertyChanged(value);
            }
        }

        private bool GetValid(AutoSection section)
        {
            // All four conditions must hold, and a section with no entry counts as unprotected.
            return _last != null
                   && OutputValid == OutputValidity.VALID
                   && _last.TryGetValue(section, out var protectState)
                   && protectState;
        }
    }
}
