/*
 * Keeps its own copy of the meter sources sent in prepare events. Each item of a non-null list is
 * cloned into a new list, and assigning that list raises PropertyChanged and then
 * SourceInfoListChanged.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using System;
using System.Windows;

namespace PRIRORA.UIFramework.Assigner
{
    public class MeterGraphViewModel : AssignerControlViewModel
    {
        public event Action SourceInfoListChanged;
        private List<MeterGraphPrepareEventArgs.SourceInfo> sourceInfoList;

        public MeterGraphViewModel()
            : base()
        {

        }

        public List<MeterGraphPrepareEventArgs.SourceInfo> SourceInfoList
        {
            get { return this.sourceInfoList; }
            // Notifies on every assignment, even when the same list is assigned again.
            set
            {
                this.sourceInfoList = value;
                this.OnPropertyChanged("SourceInfoList");
                if (this.SourceInfoListChanged != null)
                    this.SourceInfoListChanged();
            }
        }

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            MeterGraphPrepareEventArgs args = e as MeterGraphPrepareEventArgs;
            // Any other argument type or a null list leaves the current list in place.
            if (args != null && args.SourceInfoList != null)
            {
                var sourceList = new List<MeterGraphPrepareEventArgs.SourceInfo>();
                args.SourceInfoList.ForEach(item => sourceList.Add((MeterGraphPrepareEventArgs.SourceInfo)item.Clone()));
                this.SourceInfoList = sourceList;
            }
        }
    }
}
