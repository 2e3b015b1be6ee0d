/*
 * Provides one real Take Active control and one real Release Active control, shared by the main
 * and backup surfaces. Two select switches decide which surface each pair of properties points at.
 * A selected surface's properties point at the real controls; an unselected one gets dummy
 * controls. The dummy controls are assigned to local dummy functions, which copy the real
 * control's legend while its input is valid and show an empty legend otherwise. Setup runs in
 * order: the constructor wires the handlers, LoadInScope builds the named controls, and
 * MakeInitialAssignments binds the dummy controls to the dummy functions. In design mode the
 * constructor stops early and nothing is created.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options.SurfaceToEngineConfig
{
    public class TEngineBackupSurfaceConfigViewModel : ContainerViewModel, ILoadsInAssignerScope, IMakesInitialAssignments
    {
        private readonly LedSwitchAssignerControlViewModel						m_dummyTakeActiveControl;

        private readonly LedSwitchAssignerControlViewModel						m_dummyReleaseActiveControl;
        /// <summary>
        /// Functions behind the dummy controls. Their legends are updated from the real controls'
        /// validity events.
        /// </summary>
        private readonly DummyAssignerFunction						m_dummyTakeActiveFunction;
        private readonly DummyAssignerFunction						m_dummyReleaseActiveFunction;

        /// <summary>
        /// The two select switches whose LED states drive which controls each surface's properties
        /// expose.
        /// </summary>
        private readonly LedSwitchAssignerControlViewModel						m_selectMainSurface;
        private readonly LedSwitchAssignerControlViewModel						m_selectBackupSurface;
        /// <summary>
        /// The real controls. They are reached only through private properties and through
        /// whichever surface properties currently point at them.
        /// </summary>
        private readonly LedSwitchAssignerControlViewModel						m_takeActiveControl;
        private readonly LedSwitchAssignerControlViewModel						m_releaseActiveControl;

        /// <summary>
        /// Start as null and are set by the constructor's initial handler calls. They stay null in
        /// design mode.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1805:DoNotInitializeUnnecessarily")]
        private LedSwitchAssignerControlViewModel m_mainSurfaceTakeActiveControl							= null;
        [SuppressMessage("Microsoft.Performance", "CA1805:DoNotInitializeUnnecessarily")]
        private LedSwitchAssignerControlViewModel m_mainSurfaceReleaseActiveControl							= null;
        [SuppressMessage("Microsoft.Performance", "CA1805:DoNotInitializeUnnecessarily")]
        private LedSwitchAssignerControlViewModel m_backupSurfaceTakeActiveControl							= null;
        [SuppressMessage("Microsoft.Performance", "CA1805:DoNotInitializeUnnecessarily")]
        private LedSwitchAssignerControlViewModel m_backupSurfaceReleaseActiveControl							= null;

        public TEngineBackupSurfaceConfigViewModel()
        {
            // In design mode no children, functions or handlers are created, so every control
            // field and property stays null.
            if (ProcessUtil.IsInDesignMode)
            {
                return;
            }

            AddChildren(
                m_dummyTakeActiveControl = new LedSwitchAssignerControlViewModel(),
                m_dummyReleaseActiveControl = new LedSwitchAssignerControlViewModel(),

                m_selectMainSurface = new LedSwitchAssignerControlViewModel(),
                m_selectBackupSurface = new LedSwitchAssignerControlViewModel(),

                m_takeActiveControl = new LedSwitchAssignerControlViewModel(),
                m_releaseActiveControl = new LedSwitchAssignerControlViewModel()
            );

            // Both dummy functions share the same regularity and numeric arguments and differ only
            // in their name strings.
            m_dummyTakeActiveFunction = new DummyAssignerFunction(
                new FunctionId("DummyTakeActive", AssignerRegularity.TA, 0, 0)
            );
            m_dummyReleaseActiveFunction = new DummyAssignerFunction(
                new FunctionId("DummyReleaseActive", AssignerRegularity.TA, 0, 0)
            );

            // Validity changes on the real controls refresh the dummy legends. LED changes on the
            // select switches repoint the surface properties.
            TakeActiveControl.InputValidityChanged += OnTakeActiveControlInputValidityChanged;
            ReleaseActiveControl.InputValidityChanged += OnReleaseActiveControlInputValidityChanged;
            SelectMainSurface.BoolLedStateChanged += OnSelectMainSurfaceChanged;
            SelectBackupSurface.BoolLedStateChanged += OnSelectBackupSurfaceChanged;

            // Calling the handlers once with a null sender fills the four surface properties from
            // the switches' current LED states. Without this call they would stay null until the
            // first LED change. The handlers do not read sender.
            OnSelectMainSurfaceChanged(null,EventArgs.Empty);
            OnSelectBackupSurfaceChanged(null, EventArgs.Empty);
        }

        public LedSwitchAssignerControlViewModel SelectMainSurface				=> m_selectMainSurface;
        
        public LedSwitchAssignerControlViewModel SelectBackupSurface			=> m_selectBackupSurface;

        private LedSwitchAssignerControlViewModel TakeActiveControl				=> m_takeActiveControl;
        private LedSwitchAssignerControlViewModel ReleaseActiveControl			=> m_releaseActiveControl;

        /// <summary>
        /// Points at TakeActiveControl while the main surface is selected and at the dummy take
        /// control otherwise.
        /// </summary>
        public LedSwitchAssignerControlViewModel MainSurfaceTakeActiveControl 
        {
            get => m_mainSurfaceTakeActiveControl;
            private set => m_mainSurfaceTakeActiveControl = value;
        }

        public LedSwitchAssignerControlViewModel MainSurfaceReleaseActiveControl 
        {
            get => m_mainSurfaceReleaseActiveControl;
            private set => m_mainSurfaceReleaseActiveControl = value;
        }

        public LedSwitchAssignerControlViewModel BackupSurfaceTakeActiveControl
        {
            get => m_backupSurfaceTakeActiveControl;
            private set => m_backupSurfaceTakeActiveControl = value;
        }

        public LedSwitchAssignerControlViewModel BackupSurfaceReleaseActiveControl
        {
            get => m_backupSurfaceReleaseActiveControl;
            private set => m_backupSurfaceReleaseActiveControl = value;
        }

        /// <summary>
        /// Both surfaces can be selected at once. In that case both surfaces' properties point at
        /// the same real controls. Change notifications are raised even when the value did not
        /// change.
        /// </summary>
        private void OnSelectBackupSurfaceChanged(object sender, EventArgs e)
        {
            if (SelectBackupSurface.BoolLedState)
            {
                BackupSurfaceTakeActiveControl = TakeActiveControl;
                BackupSurfaceReleaseActiveControl = ReleaseActiveControl;
            }
            else
            {
                BackupSurfaceTakeActiveControl = m_dummyTakeActiveControl;
                BackupSurfaceReleaseActiveControl = m_dummyReleaseActiveControl;
            }

            OnPropertyChanged(nameof(BackupSurfaceTakeActiveControl));
            OnPropertyChanged(nameof(BackupSurfaceReleaseActiveControl));
        }

        private void OnSelectMainSurfaceChanged(object sender, EventArgs e)
        {
            if (SelectMainSurface.BoolLedState)
            {
                MainSurfaceTakeActiveControl = TakeActiveControl;
                MainSurfaceReleaseActiveControl = ReleaseActiveControl;
            }
            else
            {
                MainSurfaceTakeActiveControl = m_dummyTakeActiveControl;
                MainSurfaceReleaseActiveControl = m_dummyReleaseActiveControl;
            }

            OnPropertyChanged(nameof(MainSurfaceTakeActiveControl));
            OnPropertyChanged(nameof(MainSurfaceReleaseActiveControl));
        }

        /// <summary>
        /// Mirrors the real control into the dummy function. With valid input the dummy shows the
        /// real control's long legend; otherwise it gets an empty string, so an unselected surface
        /// shows what the button would do, or nothing.
        /// </summary>
        private void OnTakeActiveControlInputValidityChanged(object sender, EventArgs e)
        {
            string legend = TakeActiveControl.InputValid == InputValidity.InputValid ? TakeActiveControl.LongFunctionLegend : "";
            m_dummyTakeActiveFunction.ReplaceLegends(new[] { legend }, true);
        }

        private void OnReleaseActiveControlInputValidityChanged(object sender, EventArgs e)
        {
            string legend = ReleaseActiveControl.InputValid == InputValidity.InputValid ? ReleaseActiveControl.LongFunctionLegend : "";
            m_dummyReleaseActiveFunction.ReplaceLegends(new[] { legend }, true);
        }

        /// <summary>
        /// Children are loaded first. The six controls are then built under fixed names, which the
        /// scope uses to find their definitions, so renaming a string here breaks that match.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope);
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                {
                    { m_dummyTakeActiveControl, "DummyTakeActiveControl" },
                    { m_dummyReleaseActiveControl, "DummyReleaseActiveControl" },
                    { SelectMainSurface, "SelectMainSurface" },
                    { SelectBackupSurface, "SelectBackupSurface"},
                    { TakeActiveControl, "TakeActiveControl" },
                    { ReleaseActiveControl, "ReleaseActiveControl" },
                }
            );
        }

        /// <summary>
        /// Binds each dummy control to its dummy function, both local. This is what makes a dummy
        /// control show the mirrored legend.
        /// </summary>
        public void MakeInitialAssignments()
        {
            AssignerLib.Assigner.TheAssigner.AssignById(
                                m_dummyTakeActiveControl.ControlId, AssignerControlLocation.Local, 
                                m_dummyTakeActiveFunction.Id, AssignerFunctionLocation.Local);
            AssignerLib.Assigner.TheAssigner.AssignById(
                                m_dummyReleaseActiveControl.ControlId, AssignerControlLocation.Local, 
                                m_dummyReleaseActiveFunction.Id, AssignerFunctionLocation.Local);
        }

        /// <summary>
        /// Starts with invalid input and valid output and displays as eleven-segment text. The base
        /// receives null for the third constructor argument.
        /// </summary>
        private class DummyAssignerFunction : DisableableAssignerFunction
        {
            public DummyAssignerFunction(FunctionId functionId)
                : base(functionId, DisplayAs.ELEVEN_SEG_TEXT, null, InputValidity.InputInvalid, OutputValidity.VALID)
            { }

            /// <summary>
            /// Empty on purpose in effect: pressing a dummy control changes nothing.
            /// </summary>
            protected override void Input(ValueEventArgs e)
            {
            }
        }

    }
}
