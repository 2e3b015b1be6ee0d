using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
  // Base of the classes that build streams along a path
  internal abstract class ServerTablePaneEditor
  {
    readonly Path _Path;

    // Args:
    //  path: the path to build streams along; must not be null
    protected ServerTablePaneEditor(Path path)
    {
      // Derived builders read Path without checking, so null is refused once here.
      PriroraAssert.Assert(path != null, "path is null");

      // The path is fixed for the lifetime of the builder.
      this._Path = path;
    }

    // The path the streams are built along
    protected Path Path { get { return _Path; } }
  }
}
