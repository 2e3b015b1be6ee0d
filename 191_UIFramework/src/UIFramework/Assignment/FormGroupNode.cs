/*
 * Inner tree node holding a control group id, an optional function group id and an ordered list of
 * child nodes. The loader fills the children through AddChild while building the tree, and
 * CopyActivity hands them back in insertion order.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Reflection;

namespace UIFramework.Assignment
{
  internal class FormGroupNode : FormTreeNode
  {
    private List<FormTreeNode> children;
    private readonly ControlGroupId controlGroupId;
    private readonly FunctionGroupId functionGroupId;

    public FormGroupNode( ControlGroupId controlGroupId, FunctionGroupId functionGroupId = null )
    {
      this.controlGroupId = controlGroupId;
      this.functionGroupId = functionGroupId;
    }

    public ControlGroupId ControlGroupId
    {
      get{ return controlGroupId;}
    }

    public FunctionGroupId FunctionGroupId
    {
      get{ return functionGroupId; }
    }

    public void AddChild( FormTreeNode child )
    {
      // The list is created on the first add, so a node with no children holds null here and
      // CopyActivity substitutes an empty sequence.
      if( this.children == null )
        this.children = new List<FormTreeNode>();
      this.children.Add( child );
    }

    public override IEnumerable<FormTreeNode> CopyActivity
    {
      get
      {
        return children ?? Enumerable.Empty<FormTreeNode>();
      }
    }
  }
}
