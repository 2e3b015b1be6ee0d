/*
 * Wraps one remote-machine command record for display, naming it by the record's Name and treating
 * two wrappers as equal when that name matches, so lists of commands can be compared and hashed by
 * name.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Connectivity
{
    public class ConnectionCommandViewModel
    {
        private RemoteMachineCommandData m_CommandData;

        public ConnectionCommandViewModel()
        {
        }

        public RemoteMachineCommandData CommandData
        {
            get { return m_CommandData; }
            set { m_CommandData = value; }
        }

        public string UIVisibleName
        {
            get { return CommandData.Name; }
        }

        /// <summary>
        /// Equality needs an exact runtime type match and then compares names only; CommandData
        /// must be set first, because UIVisibleName reads through it.
        /// </summary>
        public bool Equals( ConnectionCommandViewModel other )
        {
            if( other == null )
            {
                return false;
            }

            if( other == this )
            {
                return true;
            }

            if( other.GetType() != GetType() )
            {
                return false;
            }

            return UIVisibleName.Equals( other.UIVisibleName );
        }

        public override bool Equals( object other )
        {
            return Equals( other as ConnectionCommandViewModel );
        }

        public override int GetHashCode()
        {
            return UIVisibleName.GetHashCode();
        }

        public override string ToString()
        {
            return UIVisibleName;
        }
    }
}
