using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;
using PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.FX;
using SetupMenu.ViewModels.Broadcast;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration
{
    using Assigner = PRIRORA.AssignerLib.Assigner;
    /// <summary>
    /// Publishes the state of all available meter types (FX racks, metering
    /// points, etc) on an event.  Consumers will be the view models and models
    /// controlling the meter bridge GUI and setup tree.
    /// </summary>
    public class MeterTypeGenerator : Singleton<MeterTypeGenerator>
    {
        /// <summary>
        /// A singleton that listens for effects-rack slot names and contents through the assigner
        /// and republishes them to meter bridge consumers.
        /// </summary>
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("MeterTypeGenerator");

        private readonly MeterBridgeController _grid;
        private AssignerRegularity[] _feedConfig;

        public event EventHandler<int> RackSlotNameChanged;


        /// <summary>
        /// The grid is created before the Init calls because their handlers write into it.
        /// </summary>
        public MeterTypeGenerator()
        {
            _grid = new MeterBridgeController();
            InitEffectsRackAssigners();
            InitEffectsRackSlotNameAssigners();
            InitRegularities();
        }

        /// <summary>
        /// Gets the possible assigner regularities for the _meter bridge slots.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<AssignerRegularity> GetRegularities()
        {
            return _feedConfig;
        }

        /// <summary>
        /// Gets a nodes of the fx rack.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<RackNode> GetRackNodes()
        {
            // Hands out the rack nodes the meter bridge controller holds.
            return _grid.GetRackNodes();
        }

        /// <summary>
        /// Returns the name of the _meter bridge slot at rackSlotNumber
        /// </summary>
        /// <param name="rackSlotNumber">Identifies the _meter bridge slot whose name we seek.</param>
        /// <returns>The identified name, or the empty string if no such slot
        /// has been discovered</returns>
        public string GetNameOfSlotAtRackSlotNumber(int rackSlotNumber)
        {
            // Returns the empty string when GetSlotNode finds no node for that slot number.
            SlotNode slotNode = _grid.GetSlotNode(rackSlotNumber);
            if (slotNode != null)
            {
                return slotNode.FullyQualifiedDisplayName;
            }

            return string.Empty;
        }

        private void InitRegularities()
        {
            // Adds the unknown regularity at the end, so it is always on offer as a choice; the
            // meter bridge builder skips path slots set to it.
            _feedConfig = PathRegularityConfig.AllMeterBridgePathRegularities
                .Concat(new[] { AssignerRegularity.UnknownAssignerRegularity })
                .ToArray();
        }

        /// <summary>
        /// This method must be called once at the beginning to register all assigners
        /// </summary>
        private void InitEffectsRackAssigners()
        {
            AssignerRegularity assignerRegularity = AssignerRegularity.FXRackSlots;

            // Each rack slot gets two assigners, one for "Name" and one for "FXRackSlotContent",
            // both at sub-index 0.
            foreach (int regular in AssignerRegularityHelper.AllRegulars(assignerRegularity))
            {
                AutoEventAssignerControl nameAssigner = new AutoEventAssignerControl("SlotName" + regular, assignerRegularity, regular, 0);
                nameAssigner.DisplayChanged += OnEffectsRackSlotNameChanged;
                Assigner.TheAssigner.AssignByName(nameAssigner, "Name", assignerRegularity, regular, 0, AssignerFunctionLocation.GraphicsAssigner);

                AutoEventAssignerControl effectTypeAssigner = new AutoEventAssignerControl("EffectType" + regular, assignerRegularity, regular, 0);
                effectTypeAssigner.DisplayChanged += OnEffectsRackSlotContentChanged;
                Assigner.TheAssigner.AssignByName(effectTypeAssigner, "FXRackSlotContent", assignerRegularity, regular, 0,
                    AssignerFunctionLocation.GraphicsAssigner);
            }
        }

        /// <summary>
        /// This method must be called once at the beginning to register all assigners
        /// </summary>
        private void InitEffectsRackSlotNameAssigners()
        {
            AssignerRegularity slotNameAssignerRegularity = AssignerRegularity.FXRackSlotNames;
            
            foreach (var slotNameRegular in AssignerRegularityHelper.AllRegulars(slotNameAssignerRegularity))
            {
                // Control names join the regularity name and slot number, so each is unique per
                // slot.
                AutoEventAssignerControl slotNameAssigner = new AutoEventAssignerControl(slotNameAssignerRegularity.ToString() + slotNameRegular, slotNameAssignerRegularity, slotNameRegular, 0);
                slotNameAssigner.DisplayChanged += OnEffectsRackSlotTreeNameChanged;
                Assigner.TheAssigner.AssignByName(slotNameAssigner, "Name", slotNameAssignerRegularity, slotNameRegular, 0, AssignerFunctionLocation.GraphicsAssigner);
            }
        }

        /// <summary>
        /// Bad sender or arguments are traced and ignored. A valid name is stored before
        /// RackSlotNameChanged fires, so listeners read the new value.
        /// </summary>
        private void OnEffectsRackSlotNameChanged(object sender, EventArgs e)
        {
            AutoEventAssignerControl slotNameControl = sender as AutoEventAssignerControl;
            if (slotNameControl == null)
            {
                TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error,
                                       0,
                                       "Expected " + typeof(AutoEventAssignerControl).ToString());
                return;
            }

            TextValueEventArgs textValEvent = e as TextValueEventArgs;
            if (textValEvent == null)
            {
                TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning,
                                       0,
                                       "EventArgs were null or of an incorrect type.");
                return;
            }

            string displayName = textValEvent.TxtValue;

            // Publish our event informing everyone of the new name on that slot
            _grid.UpdateSlotName(slotNameControl.Regular, displayName);
            
            // Broadcast the name on the slot to anyone else that is interested
            OnRackSlotTreeNameChanged(slotNameControl.Regular);
        }

        /// <summary>
        /// Content changes raise the same RackSlotNameChanged event, because a slot's shown name
        /// can depend on its contents.
        /// </summary>
        private void OnEffectsRackSlotContentChanged(object sender, EventArgs e)
        {
            AutoEventAssignerControl typeControl = sender as AutoEventAssignerControl;
            if (typeControl == null)
            {
                TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error,
                                       0,
                                       "Expected " + typeof(AutoEventAssignerControl).ToString());
                return;
            }

            EffectsRackSlotContentValueEventArgs typeEvent = e as EffectsRackSlotContentValueEventArgs;
            if (typeEvent == null)
            {
                TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning,
                                       0,
                                       "EventArgs were null or of an incorrect type.");
                return;
            }

            // Publish our event ...
            _grid.UpdateSlotType(typeControl.Regular, typeEvent.EffectsRackType);

            // Broadcast the name on the slot to anyone else that is interested
            OnRackSlotTreeNameChanged(typeControl.Regular);
        }

        /// <summary>
        /// Tree names only update the grid and raise no event.
        /// </summary>
        private void OnEffectsRackSlotTreeNameChanged(object sender, EventArgs e)
        {
            AutoEventAssignerControl slotNameControl = sender as AutoEventAssignerControl;
            if (slotNameControl == null)
            {
                TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error,
                                       0,
                                       "Expected " + typeof(AutoEventAssignerControl).ToString());
                return;
            }

            TextValueEventArgs textValEvent = e as TextValueEventArgs;
            if (textValEvent == null)
            {
                TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning,
                                       0,
                                       "EventArgs were null or of an incorrect type.");
                return;
            }

            string displayName = textValEvent.TxtValue;

            _grid.SetRackName(slotNameControl.Regular, displayName);
        }

        private void OnRackSlotTreeNameChanged(int rackSlotNumber)
        {
            // Slot numbers come from the assigner regular, not from an array index.
            if (RackSlotNameChanged != null)
            {
                RackSlotNameChanged(this, rackSlotNumber);
            }
        }
    }
}
