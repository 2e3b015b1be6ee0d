/*
 * Shows an IO parameters family on an output-only fader assigner that takes part in master/slave
 * grouping. A slave displays the family it is given and records it, while a master displays the
 * family common to its unconnected slaves. Changes flow upward: whenever a slave's displayed
 * family or connected state changes, it asks each master to recompute. A master also recomputes
 * when the grouping provider reports changed slaves. Fam.Vector is the fallback whenever no single
 * family applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet.GenericControl.Grouping;
using PRIRORA.UtilsLib;
using Fam = PRIRORA.IONet.Parameters.Families;

namespace PRIRORA.ConsoleIO.Control
{
    public class IoParametersFamilyAssignerFunction : IONet.GenericControl.OutputOnlyAssignerFunction,
                                                               IONet.GenericControl.Grouping.IMasterSlaveGroupingComponent
    {
        private static readonly string[] Legends = { "Fam ", "Family" };

        private Fam lastDisplayedState;

        private IONet.GenericControl.Grouping.IProvidesMasterSlaveGrouping masterSlaveGroupingProvider;

        /// <summary>
        /// Starts in the not-connected state. A master then computes its display from its slaves,
        /// while a slave shows Fam.Vector.
        /// </summary>
        public IoParametersFamilyAssignerFunction (NetworkTypes.FunctionId functionId)
            : base (functionId, NetworkTypes.DisplayAs.Fader, null)
        {
            ReplaceLegends (Legends, true);
            SetOutputValidity (NetworkTypes.OutputValidity.NotConnected, true);

            if (IsMaster)
                RefreshFromSlaves();
            else if (IsSlave)
                DisplayFamily (Fam.Vector);
        }

        /// <summary>
        /// Ignored on a master, whose display is only derived from its slaves.
        /// </summary>
        public void UpdateValue (Fam value)
        {
            if (IsSlave)
                DisplayFamily (value);
        }

        private Fam LastDisplayedState
        {
            get
            {
                return lastDisplayedState;
            }

            set
            {
                lastDisplayedState = value;
            }
        }

        private bool IsNotConnected
        {
            get
            {
                return OutputValid == NetworkTypes.OutputValidity.NotConnected;
            }
        }

        /// <summary>
        /// For a slave, a successful change resets the recorded family to Fam.Vector once the slave
        /// is connected, so a connected slave drops out of SlaveFamilies. Masters are refreshed
        /// only when the connected state actually flips. Returns false, doing nothing more, when
        /// the base rejects the change.
        /// </summary>
        public sealed override bool SetOutputValidity (NetworkTypes.OutputValidity validity, bool prepareAgain = true)
        {
            var
                wasNotConnected = IsNotConnected;

            if (!base.SetOutputValidity (validity, prepareAgain))
                return false;

            if (IsSlave)
            {
                var
                    isNotConnected = IsNotConnected;

                if (!isNotConnected)
                    LastDisplayedState = Fam.Vector;

                if (isNotConnected != wasNotConnected)
                    RefreshMasters();
            }

            return true;
        }

        IONet.GenericControl.Grouping.IProvidesMasterSlaveGrouping IONet.GenericControl.Grouping.IMasterSlaveGroupingComponent.MasterSlaveGroupingProvider
        {
            get
            {
                return masterSlaveGroupingProvider;
            }

            // Meant to be set once. A master subscribes to SlavesChanged at this point, so
            // slave-list changes reach it only after this setter has run.
            set
            {
                PriroraAssert.Assert (masterSlaveGroupingProvider == null, "LocalOwnershipActionAssignerFunction.MasterSlaveGroupingProvider set more than once");

                masterSlaveGroupingProvider = value;

                if (IsMaster)
                    masterSlaveGroupingProvider.SlavesChanged += OnSlavesChanged;
            }
        }

        private NetworkTypes.AssignerRegularity Regularity
        {
            get
            {
                return Id.Regularity;
            }
        }

        private bool IsMaster
        {
            get
            {
                return NetworkTypes.AssignerRegularityHelper.IsMasterRegularity (Regularity);
            }
        }

        /// <summary>
        /// Only slaves that are not connected and whose recorded family is not Fam.Vector
        /// contribute.
        /// </summary>
        private Fam[] SlaveFamilies
        {
            get
            {
                var families = new List<Fam>();

                foreach (var slave in this.GetSlaves < IoParametersFamilyAssignerFunction >())
                    if (slave.IsNotConnected && slave.LastDisplayedState != Fam.Vector)
                        families.Add (slave.LastDisplayedState);

                return families.ToArray();
            }
        }

        private void RefreshFromSlaves()
        {
            var family = GetCommonSlaveFamily();
            LastDisplayedState = family;
            this.SendToDisplays (new NetworkTypes.EnumValueEventArgs < Fam > (family));
        }

        /// <summary>
        /// Example: slaves recording A and A give A; A and B give Fam.Vector; no qualifying slaves
        /// give Fam.Vector.
        /// </summary>
        private Fam GetCommonSlaveFamily()
        {
            var families = SlaveFamilies;

            if (families.Length == 0)
                return Fam.Vector;

            if (families.Distinct().Count() != 1)
                return Fam.Vector;

            return families[0];
        }

        private void OnSlavesChanged (object sender, EventArgs e)
        {
            RefreshFromSlaves();
        }

        private bool IsSlave
        {
            get
            {
                return NetworkTypes.AssignerRegularityHelper.IsSlaveRegularity (Regularity);
            }
        }

        /// <summary>
        /// Records the family before sending it, so a master refreshed next reads the new family
        /// from this slave.
        /// </summary>
        private void DisplayFamily (Fam family)
        {
            LastDisplayedState = family;
            this.SendToDisplays (new NetworkTypes.EnumValueEventArgs < Fam > (family));
            RefreshMasters();
        }

        private void RefreshMasters()
        {
            foreach (var master in this.GetMasters < IoParametersFamilyAssignerFunction >())
                master.RefreshFromSlaves();
        }
    }
}
