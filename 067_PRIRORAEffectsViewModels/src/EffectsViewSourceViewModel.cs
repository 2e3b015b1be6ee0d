/*
 * Offers an effects view its list of sources: a fixed Master entry plus the labelled slaves of a
 * rack. It also shows the label of the selected slave. RackSlavesAndLabelsChanged rebuilds
 * SourceCollection from slave number/label pairs. The child IntAssignerControlViewModel holds the
 * selected slave number. When either the list or the number changes, UpdateSourceText looks the
 * number up in the collection. SetSlaveRegular only passes a request to the child, and SourceText
 * is refreshed from the child's IntValueChanged handler. LoadInScope binds that child under the
 * name SlaveRegularSet.
 */
using System.Collections.ObjectModel;

namespace PRIRORA.Effects.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using UIFramework.Assigner;

    using UtilsLib.Collections;

    public class EffectsViewSourceViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private string sourceText;

        /// <summary>
        /// Master uses slave number -1. It is put first in SourceCollection on every rebuild, and
        /// its label is the fallback SourceText.
        /// </summary>
        private SlaveAndLabel master = new SlaveAndLabel { SlaveNum = -1, Label = "Master" };

        private IntAssignerControlViewModel slaveRegularSetVM;

        private ObservableCollection<SlaveAndLabel> sourceCollection;

        public EffectsViewSourceViewModel()
        {
            this.AddChildren(this.SlaveRegularSetViewModel = new IntAssignerControlViewModel());

            this.SourceCollection = new ObservableCollection<SlaveAndLabel>();

            this.SlaveRegularSetViewModel.IntValueChanged += this.OnSlaveRegularChanged;
        }

        public IntAssignerControlViewModel SlaveRegularSetViewModel
        {
            get => this.slaveRegularSetVM;

            private set => this.slaveRegularSetVM = value;
        }

        public ObservableCollection<SlaveAndLabel> SourceCollection
        {
            get => this.sourceCollection;

            private set => this.sourceCollection = value;
        }

        public string SourceText
        {
            get => this.sourceText;

            private set
            {
                this.sourceText = value;
                this.OnPropertyChanged();
            }
        }

        public void RackSlavesAndLabelsChanged(List<Tuple<int, string>> rackSlavesAndLabels)
        {
            this.SourceCollection.Clear();
            this.SourceCollection.Add(this.master);

            // With zero or one pair only Master is listed. An empty label becomes "Leg n", where n
            // is the 1-based position found by IndexOf. Tuple equality is by value, so duplicate
            // pairs share the first one's index. For example, two (2, "") pairs both become "Leg
            // 1", and (3, ""), (5, "Left") give Master, Leg 1, Left.
            if (rackSlavesAndLabels.Count > 1)
            {
                this.SourceCollection.AddRange(
                    rackSlavesAndLabels.Select(
                        x => new SlaveAndLabel
                                 {
                                     SlaveNum =
                                         x.Item1,
                                     Label =
                                         string
                                             .IsNullOrEmpty(
                                                 x.Item2)
                                             ? "Leg " + (rackSlavesAndLabels.IndexOf(x)
                                                         + 1).ToString()
                                             : x.Item2
                                 }));
            }

            this.UpdateSourceText();
        }

        public void SetSlaveRegular(int slaveNum)
        {
            // No request is sent when the child already holds this number.
            if (this.SlaveRegularSetViewModel.IntValue == slaveNum)
            {
                return;
            }

            this.SlaveRegularSetViewModel.RequestSetValue(slaveNum);
        }

        private void OnSlaveRegularChanged(object sender, EventArgs e)
        {
            this.UpdateSourceText();
        }

        private void UpdateSourceText()
        {
            // Master's label is set first, so an unmatched number or an empty label leaves
            // "Master" shown.
            this.SourceText = this.master.Label;

            int currentSlaveNum = this.SlaveRegularSetViewModel.IntValue;

            // The collection is empty only before the first rebuild.
            if (!this.SourceCollection.Any())
            {
                return;
            }

            // SlaveAndLabel is a struct, so a failed match returns a default instance with a null
            // Label. The check below then keeps the Master fallback.
            var s = this.SourceCollection.FirstOrDefault(x => x.SlaveNum == currentSlaveNum);
            var l = s.Label;

            if (!string.IsNullOrEmpty(l))
            {
                this.SourceText = l;
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                    {
                        { this.SlaveRegularSetViewModel, "SlaveRegularSet" }
                    });
        }

        /// <summary>
        /// Pairs a slave number with the text shown for it in SourceCollection.
        /// </summary>
        public struct SlaveAndLabel
        {
            public int SlaveNum { get; set; }

            public string Label { get; set; }
        }
    }
}
