/*
 * Real-valued relative grouping that multiplies the slave by the ratio of the master's current
 * value to its value when grouped. Dividing by the same ratio turns a grouped slave back into its
 * ungrouped value.
 */
namespace PRIRORA.GenericFunctionLib {
    using NetworkTypes;


    // Scales the slave value by the factor the master has moved since grouping.
    public class FactorRelativeMasterSlaveGenericGrouping : RealRelativeMasterSlaveGenericGrouping
    {
        public FactorRelativeMasterSlaveGenericGrouping( RealGenericFunction  realGenericFunction, MasterLevelGroupLockout  masterLevelGroupLockout = null )
            : base( realGenericFunction, masterLevelGroupLockout )
        {
        }

        protected override double ApplyRelativeGrouping( double ungroupedSlave, double currentMaster, double masterWhenGrouped )
        {
            // get master movement factor
            double  realMovement = masterWhenGrouped != 0 ? currentMaster / masterWhenGrouped : 1.0;

            // Example: grouped at master 0.5, master now 1.0, ratio 2, so slave 0.3 becomes 0.6. A
            // master-when-grouped of 0 gives ratio 1, which leaves the slave unchanged.
            return ungroupedSlave * realMovement;
        }

        protected override double RemoveRelativeGrouping( double groupedSlave, double currentMaster, double masterWhenGrouped )
        {
            double  realMovement = masterWhenGrouped != 0 ? currentMaster / masterWhenGrouped : 1.0;

            return groupedSlave / realMovement;
        }
     }
}
