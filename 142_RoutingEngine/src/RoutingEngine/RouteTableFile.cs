/*
 * Writes every route in the route database to a file with DataContractSerializer, and reads such a
 * file back so that the router's routing server can remake the routes. Loading needs the router
 * given to the constructor, while saving does not. Dispose drops that reference.
 */
using System.IO;
using System.Runtime.Serialization;
using PRIRORA.UtilsLib;

namespace RoutingEngine {
    /// <summary>
    /// Use as using() to clear on finish
    /// </summary>
    internal sealed class RouteTableFile : System.IDisposable {
        private PRIRORA.RoutingEngine.Router router;

        public RouteTableFile(PRIRORA.RoutingEngine.Router router) {
            this.router = router;
        }  

        public bool SaveRoutes(string path) {
            // File.Create overwrites any file already at the path.
            using (FileStream fs = File.Create(path)) {
                new DataContractSerializer(typeof(System.Collections.Generic.List<PRIRORA.RoutingEngine.Route>)).WriteObject(fs, PRIRORA.RoutingEngine.RouteDatabase.Instance.All);
            }
            // Failures surface as exceptions, so true is the only value returned.
            return true;
        }

        public bool LoadRoutes(string path) {
            using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read)) {
                // The file must hold a List of Route written with this same contract.
                var routes = (System.Collections.Generic.List<PRIRORA.RoutingEngine.Route>)new DataContractSerializer(typeof(System.Collections.Generic.List<PRIRORA.RoutingEngine.Route>)).ReadObject(fs);
                if (routes == null) {
                    throw new System.Exception(string.Format("No routes found in file {0}", path));
                }
                // Called while the file is still open, so the file stays open until RemakeRoutes
                // returns.
                this.router.RoutingServer.RemakeRoutes(routes);
            }
            return true;
        }

        public void Dispose() {
            Dispose(true);
        }

        private void Dispose(bool disposing) {
            if (disposing) {
                // After this, LoadRoutes has no router to pass the routes to.
                this.router = null;
            }
        }  
    }
}
