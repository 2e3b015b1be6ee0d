/*
 * Holds the QuickControlLabelsViewModel given at construction and exposes it read-only from an
 * EffectsViewModel subclass; nothing here changes it after the constructor.
 */
using PRIRORA.UIFramework.Common;
using PRIRORA.UIFramework.Settings;
using PRIRORA.Effects.ViewModels;
using PRIRORA.Effects.ViewModels.Broadcast;
using PRIRORA.QuickControlLabels.Data;

namespace BroadcastEffectsMenu
{
  class RegistryCollection : EffectsViewModel
    {
        #region Members

        /// <summary>
        /// Readonly, so only the constructor can set it, and a null argument is stored as passed.
        /// </summary>
        private readonly QuickControlLabelsViewModel quickControlLabelsViewModel;

        #endregion

        #region Constructor

        public RegistryCollection(QuickControlLabelsViewModel quickControlLabelsViewModel)
        {
            this.quickControlLabelsViewModel = quickControlLabelsViewModel;
        }

        #endregion

        #region Properties

        public QuickControlLabelsViewModel QuickControlLabelsViewModel
        {
            get { return quickControlLabelsViewModel; }
        }

        #endregion
    }

}
