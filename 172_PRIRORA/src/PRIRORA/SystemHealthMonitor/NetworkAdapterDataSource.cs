/*
 * Tracks a network adapter's unique id by attaching an assigner display control to a named
 * function and keeping the text value it reports. The constructor creates the control, subscribes
 * the handler and then assigns it by name; afterwards every text value event replaces the stored
 * id.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SystemHealthMonitor
{
    public class NetworkAdapterDataSource
    {
        #region construction & destruction

        public NetworkAdapterDataSource( string functionName, AssignerRegularity regularity, int regular, int index, AssignerFunctionLocation functionLocation )
        {
            m_displayControl = new DisplayIfValidEventAssignerControl( "NetworkAdapterDataSource." + functionName, regularity, regular, index );
            m_displayControl.DisplayIfValidChanged += ResolveTreeNode;
            AssignerLib.Assigner.TheAssigner.AssignByName( m_displayControl, functionName, AssignerRegularity.None, 0, 0, functionLocation );
        }

        #endregion construction & destruction

        #region Public properties

        /// <summary>
        /// Null until the first text value arrives; only the event handler sets it.
        /// </summary>
        public string UniqueAdapterId
        {
            get => m_uniqueId; private set => m_uniqueId = value;
        }

        #endregion Public properties

        #region Event handlers

        /// <summary>
        /// Events that are not text values are ignored, so the last id received stays in place.
        /// </summary>
        private void ResolveTreeNode( object _, ValueEventArgs args )
        {
            if( !( args is TextValueEventArgs textArgs ) )
            {
                return;
            }

            UniqueAdapterId = textArgs.TxtValue;
        }

        #endregion Event handlers

        #region Private Data

        private readonly DisplayIfValidEventAssignerControl m_displayControl;

        private string m_uniqueId;

        #endregion Private Data
    }
}
