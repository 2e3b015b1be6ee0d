/*
 * Optional lockout that blocks slave moves while the master is below a minimum level. It starts
 * inactive at level 0.0, and both settings can change at any time.
 */
namespace PRIRORA.GenericFunctionLib {
    public class MasterLevelGroupLockout
    {
        private bool    lockoutActive;
        private double  minLockoutMasterLevel;

        public MasterLevelGroupLockout()
        {
            this.minLockoutMasterLevel = 0.0;
            this.lockoutActive = false;
        }

        public void SetMasterLockoutActive( bool  lockoutActive )
        {
            this.lockoutActive = lockoutActive;
        }

        public void SetMasterLockoutLevel( double minMasterLevel )
        {
            this.minLockoutMasterLevel = minMasterLevel;
        }

        public bool MasterLevelBlocksSlaveMoves( double masterDisplayValue )
        {
            // Example: active with level 0.2, a master at 0.1 blocks moves and a master at 0.2
            // does not, because the test is strict.
            return this.lockoutActive  &&  masterDisplayValue < this.minLockoutMasterLevel;
        }
    }
}
