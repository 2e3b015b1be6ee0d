/*
 * Groups the logical component view models that belong to one Io domain view model and reports
 * whether the aliasing configuration is complete, meaning every component has an aliased domain.
 * The constructor rejects non-Io domains, copies the components, subscribes to each
 * AliasedDomainChanged event and computes the initial state. Each later alias change recomputes
 * the whole state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.ViewModels.Domains;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;

namespace PRIRORA.IONet.ViewModels.Logicals
{
    /// <summary>
    /// 定義一個 aliasing configuration 下的 IO。
    /// </summary>
    public class LogicalDeviceIoViewModel : ViewModel
    {
        /// <summary>
        /// Subscriptions are attached only in the constructor, so completeness tracks the
        /// components passed in there.
        /// </summary>
        private readonly ObservableCollection<LogicalDeviceComponentViewModel> _Components;
        private bool _IsComplete = false;
        private readonly DomainViewModel _IoDomainVm;
        public event EventHandler IsCompleteChanged;

        internal LogicalDeviceIoViewModel(
            DomainViewModel ioDomain,
            IEnumerable<LogicalDeviceComponentViewModel> logicalComponents)
        {
            PriroraAssert.Assert(ioDomain != null, "ioDomain != null");
            // Only an Io domain is accepted; anything else throws ArgumentException naming
            // "ioDomain".
            if (!(ioDomain.Domain is Io))
            {
                throw new System.ArgumentException(
                    "Domain must be " + typeof(Io),
                    "ioDomain");
            }

            _IoDomainVm = ioDomain;
            _Components = new ObservableCollection<LogicalDeviceComponentViewModel>(logicalComponents);

            // Attach event handlers
            foreach (var logicalComponent in _Components)
            {
                // Observe the AliasedDomainChanged event to validate if the configuration is complete
                logicalComponent.AliasedDomainChanged += LogicalComponentVm_AliasedDomainChanged_Event;
            }

            // _IsComplete starts false, so this first check raises IsCompleteChanged only when
            // every component is already aliased.
            ValidateIfCompleteOnConfiguration();
        }

        public DomainViewModel IoDomain
        {
            get => _IoDomainVm;
        }

        public bool IsComplete
        {
            get => _IsComplete;
            private set
            {
                if (_IsComplete == value) return;
                _IsComplete = value;
                OnIsCompleteChanged();
                OnPropertyChanged(nameof(IsComplete));
            }
        }

        private void ValidateIfCompleteOnConfiguration()
        {
            // All over an empty collection is true, so an Io with no components counts as
            // complete. With three components and one having a null AliasedDomain, the result is
            // false.
            IsComplete = _Components.All(logicalComponent =>
                (logicalComponent.AliasedDomain != null));
        }

        private void OnIsCompleteChanged()
        {
            var handler = IsCompleteChanged;
            if (null != handler)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public ObservableCollection<LogicalDeviceComponentViewModel> Components
        {
            get => _Components;
        }

        private void LogicalComponentVm_AliasedDomainChanged_Event(object sender, EventArgs e)
        {
            // The sender is not used; every component is checked again.
            ValidateIfCompleteOnConfiguration();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Detach event handler
                    var logicalComponents = _Components;
                    if (logicalComponents != null)
                    {
                        foreach (var logicalComponent in logicalComponents)
                        {
                            logicalComponent.AliasedDomainChanged -= LogicalComponentVm_AliasedDomainChanged_Event;
                        }

                        // Cleared only after every handler is detached, so no component keeps a
                        // reference back to this view model.
                        logicalComponents.Clear();
                    }

                    // Unsubscribe all the event handlers on dispose to avoid memory leaking.
                    IsCompleteChanged = null;
                }
            }
            finally
            {
                // In finally, so base disposal runs even if detaching throws.
                base.Dispose(disposing);
            }
        }
    }
}
