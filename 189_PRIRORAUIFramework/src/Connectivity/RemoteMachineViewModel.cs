/*
 * Builds the display model of one remote machine from its RemoteMachineData. Each command record
 * is wrapped in a ConnectionCommandViewModel, and the name, status text, IP string and menu
 * command are taken over once in the constructor. StatusInfo, CommandsAllowed and Commands raise
 * change notifications for bindings. Equality and hashing rest on the status text, the name and
 * the ordered command list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Connectivity
{
    public class RemoteMachineViewModel : ViewModel
    {
        private List<ConnectionCommandViewModel> m_CommandList;
        private readonly string m_Name;
        private string m_StatusInfo;
        private readonly string m_IpAddressStr;
        private bool m_CommandsAllowed;

        public RemoteMachineViewModel(RemoteMachineData rmd, ICommand menuCommand)
        {
            m_CommandList = new List<ConnectionCommandViewModel>();
            foreach( RemoteMachineCommandData rmcd in rmd.Commands )
            {
                m_CommandList.Add( new ConnectionCommandViewModel { CommandData = rmcd } );
            }

            m_Name = rmd.Name;
            StatusInfo = rmd.Statusinfo;
            // In development mode the IP string is appended to the shown name after a space, so a
            // machine named Rack shows as "Rack " plus its IP; two machines that differ only by IP
            // then also compare unequal.
            if( ProcessUtil.IsInDevelopmentMode )
            {
                m_Name = Name + " " + rmd.IpAddress;
            }
            m_IpAddressStr = rmd.IpAddress;

            MenuCommand = menuCommand;

            // Commands start allowed only when the record brought at least one command; replacing
            // Commands later does not recompute this flag.
            m_CommandsAllowed = m_CommandList.Count > 0;
        }

        public string Name
        {
            get { return m_Name; }
        }

        public ICommand MenuCommand { get; private set; }
        
        public string StatusInfo
        {
            get { return m_StatusInfo; }
            set
            {
                if( m_StatusInfo != value )
                {
                    m_StatusInfo = value;
                    OnPropertyChanged( "StatusInfo" );
                }
            }
        }

        public bool CommandsAllowed
        {
            get { return m_CommandsAllowed; }
            set
            {
                if( value != m_CommandsAllowed )
                {
                    m_CommandsAllowed = value;
                    OnPropertyChanged( "CommandsAllowed" );
                }
            }
        }

        public string IpAddressStr
        {
            get { return m_IpAddressStr; }
        }

        /// <summary>
        /// The setter raises a change even when the same list is assigned again.
        /// </summary>
        public List<ConnectionCommandViewModel> Commands
        {
            get { return m_CommandList; }
            set
            {
                m_CommandList = value;
                OnPropertyChanged("Commands");
            }
        }

        public override bool Equals( object other )
        {
            return Equals( other as RemoteMachineViewModel );
        }

        protected bool Equals(RemoteMachineViewModel other)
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

            // Commands are compared in order through SequenceEqual, which uses the name-based
            // equality of each ConnectionCommandViewModel; the IP string is not compared itself.
            return other.StatusInfo.Equals( StatusInfo )
                   && other.Name.Equals( Name )
                   && Commands.SequenceEqual( other.Commands );
        }

        public override int GetHashCode()
        {
            // Only StatusInfo and Name feed the hash, and both are checked by Equals; since
            // StatusInfo can change, the hash changes with the status.
            return StatusInfo.GetHashCode() * Name.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format( "Name="+ Name + " IP=" + IpAddressStr
                );
        }
    }
}
