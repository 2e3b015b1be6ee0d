using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// A path's processing elements on the channel details' Eyeconix page (033's misc bus controls; 031's processing
    /// order view shows it): the order of its processing elements, which the path's config lock locks, and whether
    /// the elements may be edited.
    /// </summary>
    public class PathProcessingElementsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private bool editLocked;

        public PathProcessingElementsViewModel()
        {
            AddChildren(ProcessOrder = new PathProcessingOrderViewModel());

            // Where each processing element is: in the processing order or at one of the locations its control offers.
            foreach (ProcessingOrderElement element in Enum.GetValues(typeof(ProcessingOrderElement)))
            {
                if (element == ProcessingOrderElement.NoSetting)
                {
                    continue;
                }

                var elementLocation = new EnumAssignerControlViewModel<PathProcessingLocation>();
                elementLocation.ValueChanged += ElementLocation_Changed;
                elementLocation.ValidEnumEntriesChanged += ElementLocation_Changed;
                elementLocations.Add(element, elementLocation);
                AddChildren(elementLocation);
            }
        }

        public PathProcessingOrderViewModel ProcessOrder { get; private set; }

        /// <summary>True while the path's config lock forbids editing its processing elements.</summary>
        public bool EditLocked
        {
            get { return editLocked; }
            private set
            {
                if (editLocked == value)
                {
                    return;
                }

                editLocked = value;
                OnPropertyChanged("EditLocked");
                UpdateProcessLocations();
            }
        }

        public void UpdateEditLockState(bool locked)
        {
            EditLocked = locked;
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { ProcessOrder, "ProcessOrder" },
            });
            assignerScope.BuildAssignerControls(elementLocations.ToDictionary(
                entry => (IBuildsAssignerControl)entry.Value, entry => "ProcessLocation." + entry.Key));
        }

        #region Processing locations (031's processing order view)

        private readonly Dictionary<ProcessingOrderElement, EnumAssignerControlViewModel<PathProcessingLocation>> elementLocations =
            new Dictionary<ProcessingOrderElement, EnumAssignerControlViewModel<PathProcessingLocation>>();

        private List<ProcessingLocationViewModel> processLocations = new List<ProcessingLocationViewModel>();

        /// <summary>
        /// Raised when the processing order's elements are rebuilt, before the order tells its new elements (the
        /// order's own refresh).
        /// </summary>
        public event EventHandler RefreshDragDropGroupProcessingOrderElementsEvent
        {
            add { ProcessOrder.RefreshDragDropGroupEvent += value; }
            remove { ProcessOrder.RefreshDragDropGroupEvent -= value; }
        }

        /// <summary>Raised when the processing locations are rebuilt, before <see cref="ProcessLocations"/> tells them.</summary>
        public event EventHandler RefreshDragDropGroupProcessingLocationsEvent;

        /// <summary>
        /// The locations the elements may be put at (those their controls offer, besides the processing order), in
        /// the order first offered, each with the element at it (NoSetting when none). Rebuilt whole on each change.
        /// </summary>
        public IEnumerable<ProcessingLocationViewModel> ProcessLocations => processLocations;

        /// <summary>The location's entry in <see cref="ProcessLocations"/>; null when it is not there.</summary>
        public ProcessingLocationViewModel GetProcLocationVmOfProcLocation(PathProcessingLocation location)
        {
            return processLocations.FirstOrDefault(locationVm => locationVm.Location == location);
        }

        /// <summary>
        /// Whether the element may be put at the location: editing is not locked, the element's control offers the
        /// location and the element is not there already.
        /// </summary>
        public bool CanAssignProcElementToLocation(ProcessingOrderElement element, PathProcessingLocation location)
        {
            EnumAssignerControlViewModel<PathProcessingLocation> elementLocation;
            return !EditLocked &&
                   elementLocations.TryGetValue(element, out elementLocation) &&
                   IsOffered(elementLocation, location) &&
                   elementLocation.Value != location;
        }

        /// <summary>
        /// Whether the element at the source location may be moved to the target location: the source holds an
        /// element that may be put at the target.
        /// </summary>
        public bool CanReorderProcLocation(PathProcessingLocation source, PathProcessingLocation target)
        {
            var sourceLocation = GetProcLocationVmOfProcLocation(source);
            return sourceLocation != null && source != target &&
                   CanAssignProcElementToLocation(sourceLocation.AssignedProcessingElem, target);
        }

        /// <summary>
        /// Asks for the element to be put at the location (ProcessOrderInProcessing: back in the processing order).
        /// Nothing is asked while editing is locked or for what is no element. The element moves when the console
        /// tells its new location.
        /// </summary>
        public void AssignProcElementToLocation(ProcessingOrderElement element, PathProcessingLocation location)
        {
            EnumAssignerControlViewModel<PathProcessingLocation> elementLocation;
            if (EditLocked || !elementLocations.TryGetValue(element, out elementLocation))
            {
                return;
            }

            elementLocation.RequestSetValue(location);
        }

        private static bool IsOffered(EnumAssignerControlViewModel<PathProcessingLocation> elementLocation, PathProcessingLocation location)
        {
            return elementLocation.ValidEnumEntries != null && elementLocation.ValidEnumEntries.Contains(location);
        }

        private void ElementLocation_Changed(object sender, EventArgs e)
        {
            UpdateProcessLocations();
        }

        private void UpdateProcessLocations()
        {
            var locations = new List<ProcessingLocationViewModel>();
            foreach (var elementLocation in elementLocations.Values.Where(control => control.ValidEnumEntries != null))
            {
                foreach (var location in elementLocation.ValidEnumEntries)
                {
                    if (location == PathProcessingLocation.Undefined ||
                        location == PathProcessingLocation.ProcessOrderInProcessing ||
                        locations.Any(locationVm => locationVm.Location == location))
                    {
                        continue;
                    }

                    var assigned = elementLocations.Where(entry => entry.Value.Value == location)
                                                   .Select(entry => entry.Key)
                                                   .DefaultIfEmpty(ProcessingOrderElement.NoSetting)
                                                   .First();
                    locations.Add(new ProcessingLocationViewModel(location)
                    {
                        AssignedProcessingElem = assigned,
                        AssignedProcessingElemName = assigned.DisplayName(),
                        CanReorder = !EditLocked && assigned != ProcessingOrderElement.NoSetting,
                        IsEditingEnabled = !EditLocked,
                    });
                }
            }

            processLocations = locations;
            RefreshDragDropGroupProcessingLocationsEvent?.Invoke(this, EventArgs.Empty);
            OnPropertyChanged("ProcessLocations");
        }

        #endregion
    }
}
