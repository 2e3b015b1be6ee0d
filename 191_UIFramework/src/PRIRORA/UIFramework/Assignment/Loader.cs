/*
 * Turns an object into a tree of assignment nodes by reading its attributed properties, eagerly in
 * the constructor. Each AssignableControl property is built as a control and becomes a terminal
 * node with a control id and an optional function id. Each AssignableComponent property is walked
 * recursively under a modified scope, either wrapped in a group node or, for collections, spliced
 * flat into the current level. All ids come from the scope in effect at that depth, and at each
 * level control nodes come before component nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Reflection;
using UIFramework.Assignment;

namespace PRIRORA.UIFramework.Assignment
{
  public sealed class Loader : IDisposable
  {
    private readonly AssignerFunctionLocation functionsLocation;
    private global::UIFramework.Assignment.FormGroupNode rootNode;

    public Loader( object component, AssignerFunctionLocation functionsLocation = AssignerFunctionLocation.Global )
    {
      PriroraAssert.Assert( component != null );

      this.functionsLocation = functionsLocation;
      this.RootNode = this.CreateRootNode( component );
    }

    internal global::UIFramework.Assignment.FormGroupNode RootNode { get => rootNode; private set => rootNode = value; }

    internal global::UIFramework.Assignment.FormGroupNode CreateRootNode( object component )
    {
      PriroraAssert.Assert( component != null );

      // The scope stays open while the foreach fully consumes the lazy CreateNodes sequence, and
      // the root ids are made from this scope with an empty name.
      using( var s = component.GenerateScope() )
      {
        var xuri = new global::UIFramework.Assignment.FormGroupNode( global::UIFramework.Assignment.AssignerScopeIdExtensions.CreateControlGroupId( s ), global::UIFramework.Assignment.AssignerScopeIdExtensions.CreateFunctionGroupId( s ));

        foreach( var xtree in this.CreateNodes( component, s ) )
          xuri.AddChild( xtree );

        return xuri;
      }
    }

    private IEnumerable<global::UIFramework.Assignment.FormTreeNode> CreateChildNodes( object obj, AssignerScope scope )
    {
      PriroraAssert.Assert( obj != null , "obj != null" );
      PriroraAssert.Assert( scope != null, "scope != null" );

      // The scope is disposed as soon as this returns, and CreateNodes is lazy; the nodes are
      // therefore fully built here, before that point.
      using( var s = obj.ModifyScope( scope ) )
        return this.CreateNodes( obj, s ).ToList();
    }

    /// <summary>
    /// Iterator that emits control nodes first, then component nodes, which is the order they are
    /// added to the parent.
    /// </summary>
    private IEnumerable<global::UIFramework.Assignment.FormTreeNode> CreateNodes( object obj, AssignerScope scope)
    {
       foreach( var xtree in this.CreateControlNodes( obj, scope ) )
          yield return xtree;

       foreach( var xtree in this.CreateComponentNodes( obj, scope ) )
        yield return xtree;
    }

    private IEnumerable<global::UIFramework.Assignment.FormTreeNode> CreateControlNodes( object obj, AssignerScope scope )
    {
      PriroraAssert.Assert( obj != null , "obj != null");
      PriroraAssert.Assert( scope != null, "scope != null");

      foreach( var xtree in obj.GetAttributedPropertyValues <AssignableControlAttribute, AssignerControlViewModel> () )
      {
        var controlName = xtree.Attribute.ControlName;

        ((AssignerControlBuilderViewModel)xtree.Value).BuildAssignerControl( scope, controlName );

        var functionName = xtree.Attribute.FunctionName;
        // A property without a function name yields a terminal node whose function id is null.
        NetworkFunctionId functionId = functionName != null ? scope.CreateFunctionId( functionName, this.functionsLocation ) : null;
        var controlId = scope.CreateControlId( controlName );
        
        yield return new global::UIFramework.Assignment.FormTerminalNode( controlId, functionId );
      }
    }

    private IEnumerable<global::UIFramework.Assignment.FormTreeNode> CreateComponentNodes( object obj, AssignerScope scope )
    {
      PriroraAssert.Assert( obj != null );
      PriroraAssert.Assert( scope != null );

      foreach( var xattr in  obj.GetAttributedPropertyValues<AssignableComponentAttribute, object>() )
      {
        // A collection value gets no group node: each item is walked under its own modified scope,
        // and its nodes join the current level directly.
        var items = xattr.Value as IEnumerable<object>;
        if( items != null )
        {
          foreach( var xtree in items.SelectMany( item => this.CreateChildNodes( item, scope ) ) )
            yield return xtree;

          continue;
        }

        // Otherwise the attribute's Name is appended to the scope prefix, so prefix "Main." and
        // name "Tools" give group ids named "Main.Tools".
        var groupName = xattr.Attribute.Name;

        var controlGroupId = scope.CreateControlGroupId( groupName );
        var functionGroupId = scope.CreateFunctionGroupId( groupName );
        var namespaceTable = new global::UIFramework.Assignment.FormGroupNode( controlGroupId, functionGroupId );
        foreach( var xtree in CreateChildNodes( xattr.Value, scope ) )
          namespaceTable.AddChild( xtree );
        
        yield return namespaceTable; 
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
    }

    /// <summary>
    /// Only drops the root node reference; nothing else is released.
    /// </summary>
    private void Dispose( bool disposing )
    {
      if( disposing )
        this.RootNode = null;
    }
  }
}
