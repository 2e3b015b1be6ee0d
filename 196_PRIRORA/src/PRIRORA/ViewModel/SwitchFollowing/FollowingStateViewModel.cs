/*
 * Presents a switch that makes one function follow another, as a boolean view model tied to
 * assigner controls. When the two function names differ, each call to GenerateStoreAndDeleteImage
 * creates one event control, and setting the boolean sends On or Off to every created control.
 * Prepare and display events from those controls flow back, filtered to the coupler control once
 * one is chosen, and update output validity, input validity and the shown value through UpdateUI.
 * When the names are equal, no controls are made and ToString reports N/A. Dispose unhooks the
 * control events and clears the boolean's callbacks.
 */
namespace PRIRORA.ViewModel.SwitchFollowing
{
    #region using

    using System.Collections.Generic;
    using System.Linq;

    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UIFramework;
    using PRIRORA.UIFramework.Assigner;
    using PRIRORA.ViewModel.IO;

    using AssignerControl = PRIRORA.AssignerLib.AssignerControl;
    using AssignerScope = PRIRORA.UIFramework.Assigner.AssignerScope;

    #endregion

    public class FollowingStateViewModel : ViewModel
    {
        /// <summary>
        /// Created only when the names differ and null otherwise, which the send and dispose paths
        /// check for.
        /// </summary>
        List<EventAssignerControl> sessionAvailableAndversionCache;
        /// <summary>
        /// Id of the control whose events drive this view model; while it is null, events from
        /// every created control are accepted.
        /// </summary>
        ControlId valuesIDAndversionCache;
        /// <summary>
        /// Last output validity from a prepare event; it holds the enum default until the first
        /// prepare arrives.
        /// </summary>
        OutputValidity reasonSetAndversionCache;
        
        readonly string timerLengthAndversionCache;
        readonly string namesCacheAndversionCache;

        bool parentWrapperAndversionCache;
        BoolViewModel nodeSet;

        internal FollowingStateViewModel(string pressFunctionName, string followFunctionName)
        {
            this.timerLengthAndversionCache = pressFunctionName;
            this.namesCacheAndversionCache = followFunctionName;

            // Computes OutputIsValid from the starting reason, which is the enum default, and from
            // the name check.
            this.IncreaseDiskAndDeleteImage();

            if (this.PressAndFollowCombinationIsValid)
            {
                this.sessionAvailableAndversionCache = new List<EventAssignerControl>();
            }

            // Assigns Value inside the array expression, so the same boolean view model is both
            // stored and registered as the only child.
            this.AddChildren(new ViewModel[] { Value = this.JoinDialogAndDeleteImage() });
        }

        BoolViewModel JoinDialogAndDeleteImage()
        {
            // The default value is false and input starts as valid; a set request from the UI goes
            // to DisposeBookmarkAndDeleteImage, which sends it to the controls.
            return new BoolViewModel
                       {
                           GetDefaultValue = () => false,
                           RequestSetValue = this.DisposeBookmarkAndDeleteImage,
                           LocalInputValidity = InputValidity.Valid
                       };
        }

        public string PressFunctionName => this.timerLengthAndversionCache;

        public string FollowFunctionName => this.namesCacheAndversionCache;

        /// <summary>
        /// String != is ordinal and case-sensitive, so names that differ only in letter case count
        /// as a valid pair.
        /// </summary>
        public bool PressAndFollowCombinationIsValid => this.PressFunctionName != this.FollowFunctionName;

        public bool OutputIsValid
        {
            get => parentWrapperAndversionCache;
            private set
            {
                if (this.parentWrapperAndversionCache == value)
                {
                    return;
                }

                this.parentWrapperAndversionCache = value;
                this.OnPropertyChanged(nameof(OutputIsValid));
            }
        }

        public BoolViewModel Value
        {
            get => nodeSet;
            private set => nodeSet = value;
        }

        void IncreaseDiskAndDeleteImage()
        {
            // True only when the last prepare reported a valid output and the names differ.
            this.OutputIsValid = this.reasonSetAndversionCache == OutputValidity.Valid
                && this.PressAndFollowCombinationIsValid;
        }

        void DisposeBookmarkAndDeleteImage(bool monitorSet)
        {
            if (this.sessionAvailableAndversionCache == null)
            {
                return;
            }

            // Sends to every created control; with no controls yet, the loop does nothing.
            var value = monitorSet ? SwitchValueEventArgs.On : SwitchValueEventArgs.Off;

            foreach (var control in this.sessionAvailableAndversionCache)
            {
                control.Send(value);
            }
        }

        internal ControlId GenerateStoreAndDeleteImage(
            AssignerRegularity regularity,
            AssignerScope assignerScope,
            bool setAsCoupler)
        {
            // Returns null for an equal pair, so the caller gets no id and no control is created.
            if (!this.PressAndFollowCombinationIsValid)
            {
                return null;
            }

            // The name joins the follow name, "Follows", the press name and the regularity's
            // string form: follow "B", press "A" and a regularity printing as "R" give
            // "BFollowsAR". The scope supplies the other parts.
            var controlId = new ControlId(
                this.FollowFunctionName + "Follows" + this.PressFunctionName + regularity,
                assignerScope.Regularity,
                assignerScope.Regular,
                assignerScope.Index);
            var control = new EventAssignerControl(controlId);
            // These handlers stay attached until Dispose removes them.
            control.PrepareChanged += this.DetachClientAndDeleteImage;
            control.DisplayChanged += this.AddTreeNodeAndDeleteImage;

            this.sessionAvailableAndversionCache.Add(control);

            // A later call with setAsCoupler true replaces the earlier coupler id.
            if (setAsCoupler)
            {
                this.valuesIDAndversionCache = controlId;
            }

            return controlId;
        }

        bool SelectDriveAndDeleteImage(ControlId monitorSet)
        {
            return monitorSet.Equals(this.valuesIDAndversionCache);
        }
        
        void DetachClientAndDeleteImage(object monitorSet, PrepareEventArgs networkSettingsSet)
        {
            // Once a coupler is set, events from other controls are ignored; before that, an event
            // from any control is used.
            if (this.valuesIDAndversionCache != null)
            {
                var assigner = monitorSet as AssignerControl;
                if (!this.SelectDriveAndDeleteImage(assigner.Id))
                {
                    return;
                }
            }

            // The reason is stored at once, but the recomputation and the input validity update
            // run through UpdateUI.
            this.reasonSetAndversionCache = networkSettingsSet.OutputValid;

            this.UpdateUI(
                () =>
                    {
                        this.IncreaseDiskAndDeleteImage();
                        this.Value.LocalInputValidity = networkSettingsSet.InputValid;
                    },
                false);
        }

        void AddTreeNodeAndDeleteImage(object monitorSet, ValueEventArgs displaySet)
        {
            if (this.valuesIDAndversionCache != null)
            {
                var assigner = monitorSet as AssignerControl;
                if (!this.SelectDriveAndDeleteImage(assigner.Id))
                {
                    return;
                }
            }

            // Only LED value events carry a state here; other value events are ignored.
            if (!(displaySet is LedValueEventArgs ledEventArgs))
            {
                return;
            }

            // An LED status of On shows the switch as set; any other status passes false.
            bool userParams = ledEventArgs.LedStatus == LedStatus.On;
            this.UpdateUI(() => this.Value.Display(userParams), false);
        }

        public override string ToString()
        {
            // Gives N/A for an equal pair. Otherwise it gives the boolean's value, or an empty
            // string once Dispose has cleared Value.
            if (!this.PressAndFollowCombinationIsValid)
            {
                return "N/A";
            }

            var value = this.Value;
            return value?.Value.ToString() ?? string.Empty;
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Unsubscribes from each control before clearing the list, so the controls
                    // keep no handlers pointing into this object.
                    if (this.sessionAvailableAndversionCache != null)
                    {
                        foreach (
                            var control in
                                this.sessionAvailableAndversionCache)
                        {
                            control.PrepareChanged -= this.DetachClientAndDeleteImage;
                            control.DisplayChanged -= this.AddTreeNodeAndDeleteImage;
                        }

                        this.sessionAvailableAndversionCache.Clear();
                    }

                    if (this.Value != null)
                    {
                        // Clears the callbacks so the boolean can no longer call back into this
                        // object.
                        this.Value.GetDefaultValue = null;
                        this.Value.RequestSetValue = null;
                        this.Value = null;
                    }
                }
            }
            finally
            {
                // Base disposal runs even if the unhooking throws.
                base.Dispose(disposing);
            }
        }
    }
}
