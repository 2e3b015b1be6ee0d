/*
 * Holds the panel controls for one path, identified by PathRegular and tied to a named section: a
 * visibility LED, number, type, format, user name, Eyeconix display and colour. Load binds the
 * first four to assigner names in a specific-regular scope prefixed with the section name and
 * ".PathPanel.". It then binds the Eyeconix display, name and colour within that scope extended by
 * "InfoPanel.". IsSelected is plain state that raises IsSelectedChanged and then PropertyChanged
 * every time it is set.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Channel;

namespace PRIRORA.ViewModel.LayerManager
{
    public class PathViewModel : ContainerViewModel
    {
        private readonly string sectionName;

        public PathViewModel(int pathRegular, string sectionName)
        {
            PathRegular = pathRegular;
            this.sectionName = sectionName;

            // All seven controls are children from construction, so they exist before Load binds
            // them.
            AddChildren(new UIFramework.ViewModel[]
            {
                PathVisibility = new LedAssignerControlViewModel(),
                PathNumber = new LabelDisplayViewModel(),
                PathType = new LabelDisplayViewModel(),
                PathFormat = new LabelDisplayViewModel(),
                PathName = new LabelDisplayViewModel(true),
                PathEyeconix = new EyeconixViewModel(),
                PathColour = new ColourAssignerControlViewModel()
            });
        }

        /// <summary>
        /// It is set once in the constructor, and Load uses it as the Regular of the assigner
        /// scope.
        /// </summary>
        public int PathRegular { get; private set; }
        // GUI items

        /// <summary>
        /// Path enabled
        /// </summary>
        public LedAssignerControlViewModel PathVisibility { get; set; }

        /// <summary>
        /// Path number of channels
        /// </summary>
        public LabelDisplayViewModel PathNumber { get; set; }

        /// <summary>
        /// Path Type
        /// </summary>
        public LabelDisplayViewModel PathType { get; set; }

        /// <summary>
        /// Path Format string
        /// </summary>
        public LabelDisplayViewModel PathFormat { get; set; }

        /// <summary>
        /// User Definable Path Name
        /// </summary>
        public LabelDisplayViewModel PathName { get; private set; }

        // Eyeconix Display
        public EyeconixViewModel PathEyeconix { get; private set; }

        /// <summary>
        /// User definable label colour
        /// </summary>
        public ColourAssignerControlViewModel PathColour { get; private set; }

        // interface for data models

        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            // There is no equality check, so setting the same value still raises both
            // notifications, with IsSelectedChanged before PropertyChanged.
            set
            {
                isSelected = value;

                OnIsSelectedChanged();

                OnPropertyChanged("IsSelected");
            }
        }

        #region *** Methods ***

        public override void Load()
        {
            base.Load();

            // Example: sectionName "Mixer" gives the prefix "Mixer.PathPanel.", with Index 0 and
            // Regular set to this path's PathRegular.
            var scopeInfo = new AssignerScope
            {
                Index = 0,
                Regular = PathRegular,
                Regularity = AssignerRegularity.Specific,
                NamePrefix = sectionName + ".PathPanel."
            };

            Extensions.BuildAssignerControls(scopeInfo, new Dictionary<IBuildsAssignerControl, string>
            {
                { PathVisibility, "PathVisibility" },
                { PathNumber, "PathNumber" },
                { PathType, "PathType" },
                { PathFormat, "PathFormatName" }
            });

            // The extended scope lives only for this block; the Eyeconix display loads into it
            // before the name and colour are bound there.
            using (var eyeconixScope = scopeInfo.Extend("InfoPanel."))
            {
                PathEyeconix.LoadInScope(eyeconixScope);

                Extensions.BuildAssignerControls(eyeconixScope, new Dictionary<IBuildsAssignerControl, string>
                {
                    { PathName, "PathName" },
                    { PathColour, "PathColour" }
                });
            }
        }
        #endregion

        #region *** Events ***
        public event EventHandler IsSelectedChanged;

        protected virtual void OnIsSelectedChanged()
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            var handler = IsSelectedChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
        #endregion
    }
}
