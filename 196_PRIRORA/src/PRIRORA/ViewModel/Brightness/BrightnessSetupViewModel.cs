using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;

using PRIRORA.UIFramework;

namespace PRIRORA.ViewModel.Brightness
{
    /// <summary>
    /// View model to handle the Brightness Setup.
    /// </summary>
    public class BrightnessSetupViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        UnitBrightnessViewModel screenBrightnessViewModel;
        UnitBrightnessViewModel surfaceBrightnessViewModel;
        UnitBrightnessViewModel lightsBrightnessViewModel;

        public BrightnessSetupViewModel()
            : base()
        {
            // Unit names Screen, Surface and Lights become the prefixes of the assigner control
            // names built in LoadInScope.
            AddChildren(
                new PRIRORA.UIFramework.ViewModel[]
                {
                    ScreenBrightness = new UnitBrightnessViewModel("Screen", "Console Screens"),
                    SurfaceBrightness = new UnitBrightnessViewModel("Surface", "Surface Tiles"),
                    LightsBrightness = new UnitBrightnessViewModel("Lights", "Console Lights"),
                });
        }

        /// <summary>
        /// Brightness model for console screens.
        /// </summary>
        public UnitBrightnessViewModel ScreenBrightness
        {
            get { return screenBrightnessViewModel; }
            private set { screenBrightnessViewModel = value; }
        }

        /// <summary>
        /// Brightness model for surface tiles.
        /// </summary>
        public UnitBrightnessViewModel SurfaceBrightness
        {
            get { return surfaceBrightnessViewModel; }
            private set { surfaceBrightnessViewModel = value; }
        }

        /// <summary>
        /// Brightness model for console lights.
        /// </summary>
        public UnitBrightnessViewModel LightsBrightness
        {
            get { return lightsBrightnessViewModel; }
            private set { lightsBrightnessViewModel = value; }
        }

        #region ILoadsInAssignerScope Members

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Each child unit loads itself in the same scope, so the control names come from each
            // unit's own prefix.
            LoadAllScopedChildren(assignerScope);
        }

        #endregion
    }

    /// <summary>
    /// Brightness model for a single brightness unit.
    /// </summary>
    public class UnitBrightnessViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        readonly string displayName;
        string unitName;
        DisplayStringAndRealValueViewModel unitBrightness;
        LabelDisplayViewModel defaultUnitBrightness;
        LedSwitchAssignerControlViewModel unitBrightnessPresetRecall;
        LedSwitchAssignerControlViewModel unitBrightnessPresetStore;

        /// <summary>
        /// Default constructor with the unit name. The name is used for assigner control labels and label text.
        /// Eg. For Screen, we will get ScreenBrightness and ScreenBrightnessText for the assigner controls and label texts.
        /// </summary>
        /// <param name="unitName">Unit name.</param>
        /// <param name="displayName">Unit name for display and UI.</param>
        public UnitBrightnessViewModel(string unitName, string displayName) : base()
        {
            this.displayName = displayName;
            UnitName = unitName;

            AddChildren( new PRIRORA.UIFramework.ViewModel[]
            {
                UnitBrightness = new DisplayStringAndRealValueViewModel(),
                DefaultUnitBrightness = new LabelDisplayViewModel(),
                UnitBrightnessPresetRecall = new LedSwitchAssignerControlViewModel(),
                UnitBrightnessPresetStore = new LedSwitchAssignerControlViewModel(),
            });
        }

        public string DisplayName
        {
            get { return displayName; }
        }

		/// <summary>
		/// Unit name.
		/// </summary>
		public string UnitName
		{
			get {return unitName;}
		    private set { unitName = value; }
		}

        /// <summary>
        /// Value of unit brightness.
        /// </summary>
        public DisplayStringAndRealValueViewModel UnitBrightness
        {
            get { return unitBrightness; }
            private set { unitBrightness = value; }
        }

        /// <summary>
        /// Visibility toggler to decide whether the unit is at default setting or not.
        /// </summary>
        public LabelDisplayViewModel DefaultUnitBrightness
        {
            get { return defaultUnitBrightness; }
            private set { defaultUnitBrightness = value; }
        }
        
        /// <summary>
        /// Assigner control that corresponds to unit brightness preset recall.
        /// </summary>
        public LedSwitchAssignerControlViewModel UnitBrightnessPresetRecall
        {
            get { return unitBrightnessPresetRecall; }
            private set { unitBrightnessPresetRecall = value; }
        }

        /// <summary>
        /// Assigner control that corresponds to unit brightness preset store.
        /// </summary>
        public LedSwitchAssignerControlViewModel UnitBrightnessPresetStore
        {
            get { return unitBrightnessPresetStore; }
            private set { unitBrightnessPresetStore = value; }
        }

        #region ILoadsInAssignerScope Members

        public void LoadInScope(AssignerScope assignerScope)
        {
            // For unit name Screen this builds ScreenBrightness, ScreenBrightnessText,
            // DefaultScreenBrightness, ScreenBrightnessPresetRecall and
            // ScreenBrightnessPresetStore. Renaming a unit changes every control name it binds to.
            string unitBrightness = UnitName + "Brightness";
            UnitBrightness.LoadInScope(assignerScope, unitBrightness, unitBrightness + "Text");
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
                {
                    {DefaultUnitBrightness, "Default" + unitBrightness},
                    {UnitBrightnessPresetRecall, unitBrightness + "PresetRecall"},
                    {UnitBrightnessPresetStore, unitBrightness + "PresetStore"},
                });
        }

        #endregion
    }
}
