/*
 * Wraps a pair of assigner groups, control and function, built from a loader's root node, and
 * hands them to the shared group manager on request. Construction either reuses groups the manager
 * already knows or creates fresh local ones. AssignComponents then passes both to the manager, and
 * disposal clears the fields so later calls throw.
 */
using System;
using PRIRORA.AssignerGroups;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Assignment
{
  public sealed class ComponentAssigner : DisposableObject
  {
    private volatile bool disposed;
    private ControlGroup controlGroup;
    private FunctionGroup functionGroup;

    /// <summary>
    /// A null loader reaches the other constructor as a null root node and fails its assertion.
    /// </summary>
    public ComponentAssigner( Loader loader, bool allowReuse = false ) : this( loader?.RootNode, allowReuse )
    {

    }

    internal ComponentAssigner( global::UIFramework.Assignment.FormGroupNode rootNode, bool allowReuse = false )
    {
      PriroraAssert.Assert( rootNode != null );

      if( allowReuse )
      {
        controlGroup = Singleton<AssignerGroups.GroupManager>.Instance.FindControlGroup( rootNode.ControlGroupId );
        functionGroup = Singleton<AssignerGroups.GroupManager>.Instance.FindFunctionGroup( rootNode.FunctionGroupId );
      }

      // Fresh groups are built when reuse is off or when both lookups return null; finding just
      // one group is enough to take the reuse branch.
      if( controlGroup == null && functionGroup == null )
      {
        controlGroup = new ControlGroup( rootNode.ControlGroupId, NetworkTypes.AssignerControlLocation.Local );
        functionGroup = new FunctionGroup( rootNode.FunctionGroupId );

        global::UIFramework.Assignment.FormTreeNodeAssignment.UncheckDockingPane( rootNode, controlGroup, functionGroup );
      }
      else
        Singleton<AssignerGroups.GroupManager>.Instance.AssignNoFunctions( controlGroup );
    }
    public void AssignComponents()
    {
      this.ThrowIfDisposed();
      Singleton<AssignerGroups.GroupManager>.Instance.Assign( controlGroup, functionGroup );
    }


    protected override void Dispose( bool canDisposeManagedResources )
    {
      try
      {
        // Skips the finalizer path and repeat calls, while the finally block still runs
        // base.Dispose in every case.
        if( !canDisposeManagedResources || this.disposed )
          return;

        this.disposed = true;

        this.controlGroup = null;
        this.functionGroup = null;
      }
      finally
      {
        base.Dispose( canDisposeManagedResources );
      }
    }

    [System.Diagnostics.DebuggerStepThrough]
    private void ThrowIfDisposed()
    {
      if( this.disposed )
        throw new ObjectDisposedException( this.GetType().ToString() );
    }
  }
}
