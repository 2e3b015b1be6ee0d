namespace PRIRORA.GraphicsAssignerLib
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using PRIRORA.NetworkTypes;
    using PRIRORA.AssignerLib;
    using PRIRORA.UtilsLib;
    using PRIRORA.AssignerGroups;
    using PRIRORA.Severity;

    /// <summary>
    /// Assigner class that assigns a bank of Control Groups thus assigning all the Tiles within a device to the relevant graphic sources
    /// for a particular video wall.
    /// </summary>
    public class TileBankGroupAssigner : BankGroupAssigner
    {
        #region Constants

        private readonly string m_controlGroupName;
        private readonly AssignerRegularity m_controlGroupRegularity;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TileBankGroupAssigner");

        /// <summary>
        /// Number of tiles in a bay
        /// </summary>
        private const int TilesPerBay = 16;

        /// <summary>
        /// Index of Function group within an FunctionGroup ID
        /// </summary>
        protected const int FunctionGroupIndex = 0;

        /// <summary>
        /// AutoResetEvent used to trigger the Asssign Bank thread
        /// </summary>
        protected readonly AutoResetEvent m_doAssignBankResetEvent = new AutoResetEvent(false);

        /// <summary>
        /// Struct to hold information that the AddOn needs to pass from the main thread to the assignment thread.
        /// </summary>
        protected struct UpdateInfo
        {
            public IAssignerLayer m_layer;
            public int m_layerIndex;
            public string m_functionGroupName;
            public bool m_inTestMode;

            public void Copy(UpdateInfo info)
            {
                m_layer = info.m_layer;
                m_layerIndex = info.m_layerIndex;
                m_functionGroupName = info.m_functionGroupName;
                m_inTestMode = info.m_inTestMode;
            }
        }

        /// <summary>
        /// Lock for accessing <see cref="m_updateInfo">m_updateInfo</see>
        /// </summary>
        protected readonly object m_updateInfoLock = new object();

        private readonly int m_firstRegular;
        private readonly int m_lastRegular;
        private const int ControlGroupIndex = 0;

        private readonly string m_testModeFunctionGroupName;
        private int m_liveLayerIndex;
        private string m_liveLayerName;
        private bool m_inTestMode;
        protected readonly string m_nonTestModeFunctionGroupName;
        protected UpdateInfo m_updateInfo;
        private readonly bool m_spillable;
        private readonly GraphicsAssigner.TileSpillHandler m_addinDeployer;

        #endregion

        #region Constructors

        /// <summary>
        /// Construct the TileBankGroupAssigner
        /// </summary>
        /// <param name="controlGroupName">control group name</param>
        /// <param name="controlGroupRegularity">control group regularity</param>
        /// <param name="functionGroupName">function group name</param>
        /// <param name="tileBayNumber">Bay # relative to the entire device, counting from 1</param>
        /// <param name="tileId">Id number given to this tile.</param>
        /// <param name="testModeFunctionGroupName">function group name used when bank is in Test mode</param>
        /// <param name="spillable">If True the Function that derives the Layer will also 'spill' Layers over from other Tiles</param>
        public TileBankGroupAssigner(string controlGroupName, AssignerRegularity controlGroupRegularity,
                                     string functionGroupName, int tileBayNumber, int tileId,
                                     string testModeFunctionGroupName, bool spillable = false)
        {
            m_controlGroupName = controlGroupName;
            m_controlGroupRegularity = controlGroupRegularity;
            // The bay is counted from 1 and holds 16 tiles. For example, bay 2 gives regulars 17
            // to 32.
            m_firstRegular = ((tileBayNumber - 1) * TilesPerBay) + 1;
            m_lastRegular = m_firstRegular + TilesPerBay - 1;
            m_nonTestModeFunctionGroupName = functionGroupName;
            // These take the base layer name and index as they are at construction. They are the
            // live values that leaving test mode restores.
            m_liveLayerName = m_layerName;
            m_liveLayerIndex = m_layerIndex;
            m_testModeFunctionGroupName = testModeFunctionGroupName;
            m_inTestMode = false;
            m_spillable = spillable;

            //initiate AssignBank thread
            Thread th = new Thread(DoAssignBankThread)
            {
                IsBackground = true,
                Name = String.Format("TileBankGroupAssigner {0} {1} Assign Bank Thread", controlGroupName, tileBayNumber)
            };
            ThreadManager.Add(th);
            th.Start();

            if (m_spillable)
            {
                // The add-in deployer exists only for spillable banks. OpenLayer skips deployment
                // when it is null.
                m_addinDeployer = new GraphicsAssigner.TileSpillHandler(tileId);
            }

            // set up 'AssignBankToTile' to this object by sending standard event
            AutoEventAssignerControl assignBankCtrl = new AutoEventAssignerControl("AssignBankToTileCtl", AssignerRegularity.Ctl, tileBayNumber, 0);
            assignBankCtrl.DisplayChanged += GuiBankAssignBankToTile_DisplayChanged;
            // The bay number is the regular, so each bay receives only its own AssignBankToTile
            // updates.
            AssignerLib.Assigner.TheAssigner.AssignByName(assignBankCtrl, "AssignBankToTile", AssignerRegularity.DecIncRegularity, tileBayNumber, 0, AssignerFunctionLocation.System);
        }

        #endregion

        #region Bank Test Mode Methods

        /// <summary>
        /// Sets the bank into test mode
        /// </summary>
        /// <param name="inTestMode">True to put the Assigner into Test mode, false otherwise</param>
        public void SetTestMode(bool inTestMode)
        {
            // Setting the mode it already has returns without queuing a reassignment.
            if (m_inTestMode == inTestMode)
            {
                return; // no change to test mode
            }

            m_inTestMode = inTestMode;

            if (m_inTestMode)
            {
                // switch to test mode, assign to test bank
                AssignBank();
            }
            else
            {
                // switch back from test mode
                // set Layer and Layer index back to values for non test mode
                bool layerChanged = OpenLayer(m_liveLayerName);
                bool layerIndexChanged = (m_liveLayerIndex != m_layerIndex);
                m_layerIndex = m_liveLayerIndex;

                // reassign to bank in Live mode
                AssignBank();

                // notify Add-Ins of change
                if (layerChanged)
                    FireLayerChangedEvent(0, -1);
                if (layerIndexChanged)
                    FireBankChangedEvent(m_liveLayerIndex);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Event called when AssignBankToTile control Display Changed
        /// </summary>
        private void GuiBankAssignBankToTile_DisplayChanged(object sender, ValueEventArgs e)
        {
            if (!(e is LayerPositionValueEventArgs))
            {
                return;
            }

            // The live name and index are stored even in test mode. Leaving test mode then
            // restores the latest values rather than the ones from before test mode began.
            m_liveLayerName = ((LayerPositionValueEventArgs)e).LayerName;
            m_liveLayerIndex = ((LayerPositionValueEventArgs)e).LayerIndex;

            // set Layer and Layer index
            if (!m_inTestMode)
            {
                bool layerChanged = OpenLayer(m_liveLayerName);
                bool layerIndexChanged = false;

                if (m_layerIndex != m_liveLayerIndex)
                {
                    layerIndexChanged = true;
                    m_layerIndex = m_liveLayerIndex;
                }

                // Reassign the bank addresses if the index or newLayer changed
                if ((layerIndexChanged || layerChanged))
                {
                    // Assign the bank addresses using this new index and Layer
                    AssignBank();
                }

                // notify Add-Ins of change
                if (layerChanged)
                    FireLayerChangedEvent(0, -1);
                if (layerIndexChanged)
                    FireBankChangedEvent(m_liveLayerIndex);
            }
        }

        /// <summary>
        /// Event handler called when our Tile Layer has changed. We only care if our Layer has changed 
        /// or the layer corresponding to our Tile stack has changed.
        /// </summary>
        /// <param name="layerIndex">Index of the changed path (if in a tile stack).</param>
        /// <param name="regular">index of the control switch, or -1 if not applicable/unknown.</param>
        /// <remarks>Registered with PathLockedLayer.</remarks>
        private void Layer_OnLayerChanged(int layerIndex, int regular)
        {
            if (!m_inTestMode)
            {
                // The passed layer index should be compared against our bank, not our tiled layer
                // So redo the checks with this in mind
                if (layerIndex <= m_layerIndex + TilesPerBay)
                {
                    if (regular >= m_layerIndex || regular == -1)
                    {
                        AssignBank();
                    }
                }
                FireLayerChangedEvent(layerIndex, regular);
            }
        }

        /// <summary>
        /// Opens/Changes the layer this assigner is for
        /// </summary>
        /// <param name="newLayer">The layer to open</param>
        /// <returns>True if the layer changed, false otherwise (not an error)</returns>
        private bool OpenLayer(string newLayer)
        {
            // A matching name returns false without reopening, so there is no double subscription
            // and the layer is not disposed.
            if (m_layerName == newLayer)
            {
                return false;
            }

            if (m_layer != null)
            {
                // Unsubscribe first, then dispose the old layer, so no further changes arrive from
                // it.
                m_layer.OnLayerChanged -= Layer_OnLayerChanged;
                if (m_layer is IDisposable)
                {
                    ((IDisposable)m_layer).Dispose();
                }
            }

            m_layer = Singleton<PathLockLayerManager>.Instance.GetPathLockedLayer(newLayer);
            if (m_layer != null)
            {
                // Wrap with a spilling Layer
                if (m_spillable)
                {
                    // The spilling wrapper is the object subscribed to and stored. This means
                    // change events and GetRegular calls go through it.
                    m_layer = new SpillingLayer(m_layer);
                }

                m_layerName = newLayer;
                m_layer.OnLayerChanged += Layer_OnLayerChanged;
            }
            else
            {
                m_layerName = null;
                s_trace.TraceEvent(TraceEventType.Error, 0, "TileBankGroupAssigner - unknown layer {0}", newLayer);
            }

            // Deployment runs even when the lookup failed, passing the null layer and null name.
            if (m_addinDeployer != null)
            {
                m_addinDeployer.DeployAddin(m_layer, m_layerName);
            }

            // This returns true whenever the name differed, even when the lookup failed.
            return true;
        }

        /// <summary>
        /// Store the information the assignment thread needs to assign the Control Groups.
        /// </summary>
        protected virtual void SetUpdateInfo()
        {
            // Copy the current values under the lock so the thread never reads a half-written
            // snapshot.
            lock (m_updateInfoLock)
            {
                m_updateInfo.m_layer = m_layer;
                m_updateInfo.m_layerIndex = m_layerIndex;
                m_updateInfo.m_functionGroupName = m_nonTestModeFunctionGroupName;
                m_updateInfo.m_inTestMode = m_inTestMode;
            }
        }

        /// <summary>
        /// Trigger the assign bank thread
        /// </summary>
        protected void AssignBank()
        {
            SetUpdateInfo();
            // An AutoResetEvent merges several Sets made before the thread wakes into one pass.
            // That pass uses the latest snapshot, so intermediate states are skipped.
            m_doAssignBankResetEvent.Set();
        }

        /// <summary>
        /// Thread to reassign control group with the function group.
        /// </summary>
        private void DoAssignBankThread()
        {
            ThreadManager.Add((string)null);        // marks thread as critical thread
            UpdateInfo l_updateInfo = new UpdateInfo();
            // WaitOne without a timeout only returns true, so this background thread loops for the
            // life of the process.
            while (m_doAssignBankResetEvent.WaitOne()) // wait for signal to assign control groups to function groups
            {
                try
                {
                    // Copy required info from m_updateInfo
                    lock (m_updateInfoLock)
                    {
                        l_updateInfo.Copy(m_updateInfo);
                    }

                    int newIndex = l_updateInfo.m_layerIndex;
                    for (int bankRegular = m_firstRegular; bankRegular <= m_lastRegular; bankRegular++)
                    {
                        string groupName = m_controlGroupName;
                        ControlGroupId controlGroupId = new ControlGroupId(groupName, m_controlGroupRegularity, bankRegular, ControlGroupIndex);
                        FunctionGroupId functionGroupId;

                        if (l_updateInfo.m_inTestMode)
                        {
                            // In test mode the function group takes its regularity and regular
                            // from the control group itself, not from the layer.
                            functionGroupId = new FunctionGroupId(m_testModeFunctionGroupName, controlGroupId.Regularity, controlGroupId.Regular,
                             controlGroupId.Index);
                        }
                        else
                        {
                            // get command from specified layer
                            if (l_updateInfo.m_layer != null && l_updateInfo.m_layer.GetRegular(newIndex, out int regular, out AssignerRegularity regularity) && regularity != AssignerRegularity.Null)
                            {
                                // The function group name comes from the snapshot, which
                                // SetUpdateInfo fills with the non-test name. Overriders of
                                // SetUpdateInfo may change it.
                                functionGroupId = new FunctionGroupId(l_updateInfo.m_functionGroupName, regularity, regular, FunctionGroupIndex);
                            }
                            else
                            {
                                // An entry that is missing, or has a Null regularity, leaves that
                                // control group with no functions.
                                functionGroupId = null;
                            }
                        }

                        if (functionGroupId != null)
                        {
                            Singleton<GroupManager>.Instance.Assign(controlGroupId, functionGroupId);
                        }
                        else
                        {
                            Singleton<GroupManager>.Instance.AssignNoFunctions(controlGroupId);
                        }

                        // Each regular in the bay reads the next layer entry. For example, index 5
                        // maps regulars 17 to 32 onto entries 5 to 20.
                        newIndex++;
                    }
                }
                catch (Exception ex)
                {
                    // An exception abandons the remaining regulars of this pass only. The thread
                    // then waits for the next signal.
                    s_trace.TraceEvent(TraceEventType.Error, 0, ex.Message);
                }
            }
        }
        #endregion
    }
}
