namespace PRIRORA.GraphicsAssignerLib
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using PRIRORA.NetworkTypes;
    using PRIRORA.AssignerLib;
    using PRIRORA.UtilsLib;
    using PRIRORA.AssignerGroups;
    using PRIRORA.Severity;

    /// <summary>
    /// Assigner class that assigns a bank of Control Groups to a set of function groups
    /// that are provided to the class. Updates the function groups when the active Layer
    /// changes.
    /// 
    /// Changes to layer optionally detected by:
    /// 
    /// Monitoring the AssignBankToScreen Assigner Control
    /// Monitoring through LayerManagerFlags.CreateTileLayersControl
    /// </summary>
    public class GuiBankGroupAssigner : BankGroupAssigner
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("GuiBankGroupAssigner");
        private readonly string[] m_controlGroupNames;

        /// <summary>
        /// Number of tiles in a bay
        /// </summary>
        private const int TilesPerBay = 16;

        private readonly AssignerRegularity m_controlGroupRegularity;
        private readonly string[] m_functionGroupNames;
        private readonly FunctionGroupId m_blankFunctionGroupId;
        private readonly int m_controlGroupMinRegular;
        private readonly int m_controlGroupMaxRegular;
        private readonly object m_updateInfoLock = new object();

        private struct UpdateInfo
        {
            public IAssignerLayer m_layer;
            public int m_layerIndex;

            public void Copy(UpdateInfo info)
            {
                m_layer = info.m_layer;
                m_layerIndex = info.m_layerIndex;
            }
        }

        /// <summary>
        /// AutoResetEvent used to trigger the Asssign Bank thread
        /// </summary>
        private readonly AutoResetEvent m_doAssignBankResetEvent = new AutoResetEvent(false);
        private string m_pendingLayerName;
        private GuiBankGroupAssigner.UpdateInfo m_updateInfo;
        private static readonly int s_controlGroupIndex = 0;
        private static readonly int s_functionGroupIndex = 0;
        private readonly int m_channelViewNumber;

        /// <summary>
        /// Parameterised Constructor for the GuiBankGroupAssigner Assigner
        /// </summary>
        /// <param name="controlGroupName">control group name</param>
        /// <param name="controlGroupRegularity">control group regularity</param>
        /// <param name="controlGroupMinRegular">control group minimum regular</param>
        /// <param name="controlGroupMaxRegular">control group maximum regular</param>
        /// <param name="functionGroupName">function group name</param>
        /// <param name="channelViewNumber">Channel View ID, counting from 1.</param>
        /// <param name="blankFunctionGroupId">to assign if no function locator found</param>
        public GuiBankGroupAssigner(string controlGroupName, AssignerRegularity controlGroupRegularity, int controlGroupMinRegular,
                                     int controlGroupMaxRegular, string functionGroupName, int channelViewNumber,
                                    FunctionGroupId blankFunctionGroupId=null)
            : this(new string[] { controlGroupName }, controlGroupRegularity, controlGroupMinRegular, controlGroupMaxRegular,
                   new string[] { functionGroupName }, channelViewNumber, blankFunctionGroupId)
        { }

        /// <summary>
        /// Parameterised Constructor for the GuiBankGroupAssigner Assigner
        /// </summary>
        /// <param name="controlGroupNames">control group names</param>
        /// <param name="controlGroupRegularity">control group regularity</param>
        /// <param name="controlGroupMinRegular">control group minimum regular</param>
        /// <param name="controlGroupMaxRegular">control group maximum regular</param>
        /// <param name="functionGroupNames">function group name</param>
        /// <param name="channelViewNumber">Channel View ID, counting from 1.</param>
        /// <param name="blankFunctionGroupId">to assign if no function locator found</param>
        public GuiBankGroupAssigner(string[] controlGroupNames, AssignerRegularity controlGroupRegularity, int controlGroupMinRegular,
                                     int controlGroupMaxRegular, string[] functionGroupNames, int channelViewNumber, FunctionGroupId blankFunctionGroupId = null)
        {
            // The number is passed as the regular for the AssignBankToScreen and SpillInfo
            // lookups. The names are paired by position in the assignment loop.
            PriroraAssert.Assert(channelViewNumber > 0, "GuiBankGroupAssigner given invalid channelViewNumber");
            PriroraAssert.Assert(controlGroupNames.Length.Equals(functionGroupNames.Length), "Control and Function group array lengths must match");
            PriroraAssert.Assert(PriroraAssert.ForAll(controlGroupNames, p => !String.IsNullOrWhiteSpace(p)), "Cannot have null or blank Control group name");
            PriroraAssert.Assert(PriroraAssert.ForAll(functionGroupNames, f => !String.IsNullOrWhiteSpace(f)), "Cannot have null or blank Function group name");
            
            m_controlGroupNames = controlGroupNames;
            m_functionGroupNames = functionGroupNames;
            m_channelViewNumber = channelViewNumber;
            m_controlGroupRegularity = controlGroupRegularity;
            m_controlGroupMinRegular = controlGroupMinRegular;
            m_controlGroupMaxRegular = controlGroupMaxRegular;
            m_blankFunctionGroupId = blankFunctionGroupId;

            // The thread starts before the controls are assigned, so it is already waiting when
            // the first layer notification arrives.
            CreateAssignmentThreadAndControls();
        }

        /// <summary>
        /// Create the assignment thread and the assigner controls that trigger when layers change and when layers spill (if applicable).
        /// </summary>
        private void CreateAssignmentThreadAndControls()
        {
            Thread th = new Thread(DoAssignBankThread)
            {
                IsBackground = true,
                Name = "GuiBankGroupAssigner Assign Bank Thread for '" + EnumerableExtensions.AsString(m_controlGroupNames) + "'"
            };
            ThreadManager.Add(th);
            th.Start();

            // Add assigner control so that we are notified when the active layer changes
            AutoEventAssignerControl assignToScreenCtrl = new AutoEventAssignerControl("GUIBankGroupAssigner.AssignToScreen", AssignerRegularity.Automatic, 0, 0);
            assignToScreenCtrl.DisplayChanged += new EventHandler<ValueEventArgs>(AssignToScreenCtrl_DisplayChanged);
            // The channel view number selects which screen's layer changes this bank follows.
            AssignerLib.Assigner.TheAssigner.AssignByName(assignToScreenCtrl, "AssignBankToScreen", AssignerRegularity.AllLayers, 0, m_channelViewNumber, AssignerFunctionLocation.System);

            // Add assigner control so that we are notified when the layer spills (should be spillable)
            AutoEventAssignerControl spillCtrl = new AutoEventAssignerControl("GUIBankGroupAssigner.SpillInfo", AssignerRegularity.Automatic, 0, 0);
            spillCtrl.DisplayChanged += new EventHandler<ValueEventArgs>(SpillCtrl_DisplayChanged);
            AssignerLib.Assigner.TheAssigner.AssignByName(spillCtrl, "SpillInfo", AssignerRegularity.GuiControlRegularity, 0, m_channelViewNumber, AssignerFunctionLocation.System);
        }

        /// <summary>
        /// Event called when the layer is told to spill
        /// </summary>
        /// <param name="sender">assignment helper</param>
        /// <param name="e">spill information</param>
        private void SpillCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            if (!(e is LayerPositionValueEventArgs))
            {
                return;
            }
            LayerPositionValueEventArgs aLPVEA = (LayerPositionValueEventArgs)e;
            // A spill is applied only when it names the layer currently held and that layer is a
            // SpillingLayer.
            if (m_layerName == aLPVEA.LayerName && m_layer != null)
            {
                // If we have a spillable layer then tell it to spill info over to the requested source
                SpillingLayer spillingLayer = m_layer as SpillingLayer;
                if (spillingLayer != null)
                {
                    spillingLayer.Spill(aLPVEA.LayerIndex);
                }
            }
        }

        /// <summary>
        /// Event fired when layer displayed on the channel we care about changes.
        /// </summary>
        /// <param name="sender">Who asked for the layer to be displayed.</param>
        /// <param name="e">Which layer is actually being displayed.</param>
        private void AssignToScreenCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0,
                           $"assignToScreenCtrl_DisplayChanged: Called for channelView {m_channelViewNumber} with {e}");

            if (!(e is LayerPositionValueEventArgs))
            {
                return;
            }
            LayerPositionValueEventArgs aLPVEA = (LayerPositionValueEventArgs)e;
            // Null means the layer is pending. The bank is then not reassigned, even if the index
            // changed, but the new index is still stored and announced.
            bool? reassign = OpenLayer(aLPVEA.LayerName);
            bool layerIndexChanged = false;

            if (m_layerIndex != aLPVEA.LayerIndex)
            {
                layerIndexChanged = true;
                m_layerIndex = aLPVEA.LayerIndex;
            }

            if (reassign.HasValue)
            {
                // Reassign the banks if the index or Layer changed
                if (layerIndexChanged || reassign.Value)
                {
                    AssignBank();
                }
            }

            // Notify Add-Ins of the change
            if (reassign.HasValue && reassign.Value)
            {
                FireLayerChangedEvent(0, -1);
            }
            if (layerIndexChanged)
            {
                FireBankChangedEvent(m_layerIndex);
            }
        }

        /// <summary>
        /// Application wants us to use the layer returned by the indexed component of <code>layerManager.Layers</code>
        /// We might not hold a handle to this Layer yet.
        /// Wait for it to arrive and then bind to it.
        /// </summary>
        /// <param name="layerNames">List of all layers known to the LayerManager</param>
        private void LayerManager_OnTileLayerReceived(List<string> layerNames)
        {
            // The pending name is set only when a lookup failed. A notification that arrives with
            // nothing pending just unsubscribes.
            if (m_pendingLayerName != null)
            {
                if (layerNames.Contains(m_pendingLayerName))
                {
                    // Unsubscribe before reopening, because a failed lookup in OpenLayer
                    // subscribes again.
                    UnsubscribeTileLayers();
                    bool? reassign = OpenLayer(m_pendingLayerName);

                    // Reassign the banks if the Layer changed
                    if (reassign.HasValue && reassign.Value)
                    {
                        // Assign the bank addresses using this new Layer
                        AssignBank();
                    }
                }
            }
            else
            {
                UnsubscribeTileLayers();
            }
        }

        /// <summary>
        /// Event handler called when our Tile Layer has changed. Pass on no matter what layer index
        /// </summary>
        /// <param name="layerIndex">Index of the changed path (if in a tile stack).</param>
        /// <param name="regular">index of the control switch, or -1 if not applicable/unknown.</param>
        /// <remarks>Registered with PathLockedLayer.</remarks>
        private void Layer_OnLayerChanged(int layerIndex, int regular)
        {
            // Pass the change notification to our parent class
            if (layerIndex <= m_layerIndex + TilesPerBay)
            {
                if (regular >= m_layerIndex || regular == -1)
                {
                    AssignBank();
                }
            }
            FireLayerChangedEvent(layerIndex, regular);
        }

        /// <summary>
        /// Subscribe for layers changes
        /// </summary>
        private void SubscribeTileLayers()
        {
            if ((LayerManager.Flags & LayerManagerFlags.CreateTileLayersControl) != 0)
            {
                LayerManager.OnTileLayerReceived += new LayerManager.TileLayerReceivedDelegate(LayerManager_OnTileLayerReceived);
            }
        }

        /// <summary>
        /// Unsubscribe layer changes
        /// </summary>
        private void UnsubscribeTileLayers()
        {
            if ((LayerManager.Flags & LayerManagerFlags.CreateTileLayersControl) != 0)
            {
                LayerManager.OnTileLayerReceived -= new LayerManager.TileLayerReceivedDelegate(LayerManager_OnTileLayerReceived);
            }
        }

        /// <summary>
        /// Opens/Changes this assigner to the Layer provided.
        /// </summary>
        /// <param name="newLayer">The Layer of this assigner</param>
        /// <returns>true - if the Layer value has changed, false otherwise, Null if Layer does not exist</returns>
        private bool? OpenLayer(string newLayer)
        {
            // A pending name forces a new lookup even when the name matches, so a layer that
            // arrives late can be bound.
            if ((m_layerName == newLayer) && (m_pendingLayerName == null))
            {
                return false;
            }

            if (m_layer != null)
            {
                m_layer.OnLayerChanged -= Layer_OnLayerChanged;
                if (m_layer is IDisposable)
                {
                    ((IDisposable)m_layer).Dispose();
                }
            }

            m_layer = Singleton<PathLockLayerManager>.Instance.GetPathLockedLayer(newLayer);
            if (m_layer != null)
            {
                m_pendingLayerName = null;
                //Interpose Layers to handle spilling
                m_layer = new SpillingLayer(m_layer);
                //Remember the Layer and subscribe to it's changes
                m_layerName = newLayer;
                m_layer.OnLayerChanged += Layer_OnLayerChanged;
                return true;
            }
            else
            {
                //Other party hasn't contacted us yet, remember what they asked for
                m_pendingLayerName = newLayer;
                // The name is kept so that LayerManager_OnTileLayerReceived can retry once
                // LayerManager reports it.
                SubscribeTileLayers();
                // The layer is now null while the old name is kept. Until a retry succeeds, a
                // reassignment leaves every group blank or with no functions.
                return null;
            }
        }

        /// <summary>
        /// Stores the current <code>m_layer</code> and <code>m_layerIndex</code> and sets
        /// the <code>m_doAssignBankResetEvent</code> event so the assignment thread
        /// reassigns the Control Groups to their Function Groups.
        /// </summary>
        private void AssignBank()
        {
            // Store required info in m_updateInfo
            lock (m_updateInfoLock)
            {
                // The snapshot is written under the same lock the thread copies it with.
                m_updateInfo.m_layer = m_layer;
                m_updateInfo.m_layerIndex = m_layerIndex;
            }
            
            // trigger assignment
            m_doAssignBankResetEvent.Set();
        }

        /// <summary>
        /// Function called by thread for assigning banks.  Waits for triggering event to be set
        /// and then does the work of reassigning the bank addresses.
        /// </summary>
        private void DoAssignBankThread()
        {
            ThreadManager.Add((string)null);        // marks thread as critical thread
            UpdateInfo l_updateInfo = new UpdateInfo();
            while (m_doAssignBankResetEvent.WaitOne()) // wait for signal to assign control groups to function groups
            {
                try
                {
                    // Copy required info from m_updateInfo
                    lock (m_updateInfoLock)
                    {
                        l_updateInfo.Copy(m_updateInfo);
                    }

                    // Each control group name is paired with the function group name at the same
                    // position, and each is walked over the same layer range. For example, with
                    // two names, regulars 1 to 4 and index 10, both use entries 10 to 13.
                    for (int numSwitches = 0; numSwitches < m_controlGroupNames.Length; numSwitches++)
                    {
                        int newIndex = l_updateInfo.m_layerIndex;
                        for (int bankOffset = m_controlGroupMinRegular; bankOffset <= m_controlGroupMaxRegular; bankOffset++, newIndex++)
                        {
                            ControlGroupId controlGroupId = new ControlGroupId(m_controlGroupNames[numSwitches], m_controlGroupRegularity,
                                                                                           bankOffset, s_controlGroupIndex);
                            // get command from specified layer
                            if (l_updateInfo.m_layer != null && l_updateInfo.m_layer.GetRegular(newIndex, out int regular, out AssignerRegularity regularity) && regularity != AssignerRegularity.Null)
                            {
                                FunctionGroupId functionGroupId = new FunctionGroupId(m_functionGroupNames[numSwitches], regularity, regular,
                                                                                      s_functionGroupIndex);

                                s_trace.TraceEvent(TraceEventType.Information, 0,
                                               $"DoAssignBankThread (channelView {m_channelViewNumber}) assigning CtrlGrp \"{controlGroupId}\" to FnGrp \"{functionGroupId}\"");

                                Singleton<GroupManager>.Instance.Assign(controlGroupId, functionGroupId);
                            }
                            else
                            {
                                s_trace.TraceEvent(TraceEventType.Information, 0, 
                                               $"DoAssignBankThread (channelView {m_channelViewNumber}) assigning CtrlGrp \"{controlGroupId}\" to Blank function group");

                                // assign the Blank function group
                                if (m_blankFunctionGroupId != null)
                                {
                                    Singleton<GroupManager>.Instance.Assign(controlGroupId, m_blankFunctionGroupId);
                                }
                                else
                                {
                                    Singleton<GroupManager>.Instance.AssignNoFunctions(controlGroupId);
                                }
                            }
                        }
                    }   
                }
                catch (Exception ex)
                {
                    // An exception stops this pass, including the remaining names. The thread
                    // keeps waiting for the next signal.
                    s_trace.TraceEvent(TraceEventType.Error, 0, ex.Message);
                }
            }
        }
    }
}
