/*
 * Abstract tree node whose CopyActivity yields no children unless a subclass overrides it.
 */
using System.Collections.Generic;

namespace UIFramework.Assignment
{
  internal abstract class FormTreeNode
  {
    protected FormTreeNode()
    {}

    public virtual IEnumerable<FormTreeNode> CopyActivity
    {
      get
      {
        yield break;
      }
    }
  }
}
