/*
 * Base class that holds a MaximumVtls value starting at zero. Derived classes supply
 * HighestDdrCount and RefreshMaximumVtls, and set the value through the protected setter.
 */
using System;

namespace PRIRORA.DualDomainRouting.Reporting
{
    public abstract class MaxPermittedVtlsReporter
    {
        private uint maximumVtls = 0;

        // ReSharper disable once MemberCanBeProtected.Global
        public uint MaximumVtls
        {
            get
            {
                return this.maximumVtls;
            }

            protected set
            {
                // Equal values return early, so a refresh that yields the same count raises no
                // MaximumVtlsChanged event.
                if (this.maximumVtls == value)
                {
                    return;
                }

                this.maximumVtls = value;
                this.OnMaximumVtlsChanged();
            }
        }

        public event EventHandler MaximumVtlsChanged;

        protected abstract uint HighestDdrCount { get; }

        protected MaxPermittedVtlsReporter()
        {
        }

        protected abstract void RefreshMaximumVtls();

        private void OnMaximumVtlsChanged()
        {
            this.MaximumVtlsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
