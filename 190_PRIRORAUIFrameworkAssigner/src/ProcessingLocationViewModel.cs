/*
 * Describes one processing location. The location and its initial description text are set at
 * construction. The assigned processing element, its name and the reorder, editing and output
 * flags can be set, and each raises a property-change notification. Clone returns a shallow copy
 * that carries all current values.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.UtilsLib;
using System;
using PRIRORA.NetworkTypes.Enums;

namespace PRIRORA.UIFramework.Assigner
{
    public class ProcessingLocationViewModel : ViewModel, ICloneable
    {
        
        #region Constructors
        
        public ProcessingLocationViewModel(PathProcessingLocation location)
        {
            this.Location = location;
            // LocationName starts as the enum's description but can be overwritten later; Location
            // can only change inside this class.
            this.LocationName = location.ToDescription();
        }

        #endregion
        
        #region Properties

        public PathProcessingLocation Location { get; private set; }
        public string LocationName { get; set; }
        public ProcessingOrderElement AssignedProcessingElem
        {
            get => _assignedProcessingElem;
            set
            {
                _assignedProcessingElem = value;
                OnPropertyChanged("AssignedProcessingElem");
            }
        }
        public string AssignedProcessingElemName
        {
            get => _assignedProcessingElemName;
            set
            {
                _assignedProcessingElemName = value;
                OnPropertyChanged("AssignedProcessingElemName");
            }
        }
        public bool CanReorder
        {
            get => _canReorder;
            set
            {
                // Notifies only on a real change, unlike the other setters here, which notify on
                // every assignment.
                if (value != _canReorder)
                {
                    _canReorder = value;
                    OnPropertyChanged("CanReorder");
                }
            }
        }

        public bool IsEditingEnabled
        {
            get => _isEditingEnabled;
            set
            {
                _isEditingEnabled = value;
                OnPropertyChanged("IsEditingEnabled");
            }
        }

        public bool IsOutputEnabled
        {
            get => _isOutputEnabled;
            set
            {
                _isOutputEnabled = value;
                OnPropertyChanged("IsOutputEnabled");
            }
        }

        #endregion
        
        #region Fields
        private string _assignedProcessingElemName;
        private ProcessingOrderElement _assignedProcessingElem;
        private bool _canReorder;
        private bool _isEditingEnabled;
        private bool _isOutputEnabled;
        
        #endregion
        
        public object Clone()
        {
            // Shallow copy: value fields are duplicated and reference fields are shared with the
            // source.
            return this.MemberwiseClone();
        }

    }
}
