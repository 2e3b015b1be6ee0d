/*
 * Turns an assigner-driven LED value into a power-supply health status. The constructor creates a
 * display control for the named function, subscribes the handler and assigns the control with the
 * given regularity and index. Each event sets the stored status, and the property wraps whatever
 * status is current when it is read.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SystemHealthMonitor
{
    public class PsuDataSource
    {
        #region construction & destruction

        public PsuDataSource( string functionName, AssignerRegularity regularity, int regular, int index, AssignerFunctionLocation functionLocation )
        {
            m_displayControl = new DisplayIfValidEventAssignerControl( "PsuDataSource." + functionName, regularity, regular, index );
            m_displayControl.DisplayIfValidChanged += ResolveTreeNode;
            AssignerLib.Assigner.TheAssigner.AssignByName( m_displayControl, functionName, regularity, regular, index, functionLocation );
        }

        #endregion construction & destruction

        #region Public properties

        /// <summary>
        /// Each read builds a new SysHealthStatusData from the status at that moment, so the result
        /// is a snapshot that later events do not change.
        /// </summary>
        public SysHealthStatusData SysHealthStatusData
        {
            get => new SysHealthStatusData( m_status );
        }

        #endregion Public properties

        #region Event handlers

        /// <summary>
        /// Anything other than an LED value that is switched on, including an LED that is off,
        /// resets the status to Unknown.
        /// </summary>
        private void ResolveTreeNode( object _, ValueEventArgs args )
        {
            if( !( args is LedValueEventArgs val ) || val.LedStatus != LedStatus.On )
            {
                m_status = SysHealthStatus.Unknown;
                return;
            }

            // A lit green lamp is Good; any other lit colour is Bad.
            m_status = val.MainColour == LedColourType.Green ? SysHealthStatus.Good : SysHealthStatus.Bad; 
        }

        #endregion Event handlers

        #region Private Data

        private readonly DisplayIfValidEventAssignerControl m_displayControl;
        private SysHealthStatus                             m_status = SysHealthStatus.Unknown;

        #endregion Private Data
    }
}
