/*
 * Saves every route in the route database to a file as an XML data contract list and loads such a
 * file back. The loaded routes are passed to the router's routing server, and the router given to
 * the constructor is held until Dispose clears it.
 */
using System;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    /// <summary>
    /// Saves the routes to a file and loads routes from a file into the Router.
    /// </summary>
    internal sealed class ToolbarDesignerPaneEditor : System.IDisposable
    {
        public ToolbarDesignerPaneEditor(PRIRORA.RoutingEngine.Router valuesDisposed)
        {
            this.valuesDisposed = valuesDisposed;
        }

        public bool SplitFunction(string valuesDisposed)
        {
            // File.Create creates the file or overwrites an existing one. I/O and serialization
            // errors propagate as exceptions, so the method only ever returns true.
            using (System.IO.FileStream currentPath = System.IO.File.Create(valuesDisposed))
            {
                System.Runtime.Serialization.DataContractSerializer currentWindow = new System.Runtime.Serialization.DataContractSerializer(typeof(System.Collections.Generic.List<Route>));
                currentWindow.WriteObject(currentPath, RouteDatabase.Instance.All);
            }
            return true;
        }

        public bool ConnectDevice(string valuesDisposed)
        {
            using (System.IO.FileStream currentPath = System.IO.File.Open(valuesDisposed, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                System.Runtime.Serialization.DataContractSerializer currentWindow = new System.Runtime.Serialization.DataContractSerializer(typeof(System.Collections.Generic.List<Route>));
                System.Collections.Generic.List<Route> routes = (System.Collections.Generic.List<Route>)currentWindow.ReadObject(currentPath);
                // A file that deserializes to null is rejected with an exception instead of
                // passing null on to ExitTemplate.
                if (routes == null)
                    throw new Exception(string.Format("No routes found in file {0}", valuesDisposed));
                this.valuesDisposed.RoutingServer.ExitTemplate(routes);
            }
            return true;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            ExtractDrive(true);
        }

        private void ExtractDrive(bool valuesDisposed)
        {
            // After this runs the router field is null, so loading must happen before Dispose;
            // saving does not use the router.
            if (valuesDisposed)
                this.valuesDisposed = null;
        }


        private PRIRORA.RoutingEngine.Router valuesDisposed;
    }
}
