/*
 * Builds the path-assignment menu list for a single application-wide instance. The constructor
 * creates a PathAssignmentMenuBuilder, fills PathDisplayList once, subscribes to the builder's
 * generatorCollection event and then registers itself for the static accessor. Each builder event
 * rebuilds the list through UpdateUI and raises PathDisplayListChanged. In design mode,
 * construction stops early.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using ViewModel;

namespace PRIRORA.ViewModel
{
    public class SelectablePathsMenuViewModel : ContainerViewModel
    {
        /// <summary>
        /// This is set only at the end of a non-design-mode constructor; a second construction
        /// fails the assertion.
        /// </summary>
        private static SelectablePathsMenuViewModel _this;
        private readonly PathAssignmentMenuBuilder _menuBuilder;
        private List<MenuListNode> _pathsList;

        public SelectablePathsMenuViewModel(AssignerRegularity[] menuPathRegularities)
        {
            if (UtilsLib.Platform.ProcessUtil.IsInDesignMode)
            {
                // In design mode the builder and the list stay unset and the instance is not
                // registered.
                return;
            }
            PriroraAssert.Assert(_this == null, "Only one SelectablePathsMenuViewModel instance may be created");

            _menuBuilder = new PathAssignmentMenuBuilder(menuPathRegularities);
            // The list is filled before the subscription, so it is populated even if the builder
            // never raises its event.
            Update();
            _menuBuilder.generatorCollection += GetUpdateData;
            _this = this;
        }

        public static SelectablePathsMenuViewModel TheSelectablePathsMenuViewModel
        {
            get
            {
                PriroraAssert.Assert(_this != null, "SelectablePathsMenuViewModel instance hasn't been created");
                return _this;
            }
        }

        public List<MenuListNode> PathDisplayList
        {
            get => _pathsList;
            private set => _pathsList = value;
        }

        private void GetUpdateData(object sender, EventArgs e)
        {
            // The rebuild is passed to UpdateUI instead of running directly inside the builder's
            // event.
            UpdateUI(Update, false);
        }

        public override void Load()
        {
            base.Load();
            _menuBuilder.CheckTemplate();
        }

        private void Update()
        {
            PathDisplayList = GetData();
            OnPathDisplayListChanged();
        }

        private List<MenuListNode> GetData()
        {
            // DisconnectNetwork runs before each rebuild, and the result always holds two entries:
            // the shared captionSet followed by the node from DisconnectPath.
            _menuBuilder.DisconnectNetwork();
            return new List<MenuListNode>
            {
                PathAssignmentMenuBuilder.captionSet,
                _menuBuilder.DisconnectPath()
            };
        }

        public event EventHandler PathDisplayListChanged;

        private void OnPathDisplayListChanged()
        {
            PathDisplayListChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
