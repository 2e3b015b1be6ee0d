/*
 * Holds the send-routes, return-routes and insert-button view models for one manual insert
 * routing. It creates them in the constructor and binds them in LoadInScope to controls whose
 * names all carry the "Insert." prefix.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels
{
    public class ManualRoutingGuiViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private string _name;
        private RouteNamesAssignerControlViewModel _sendRoutes;
        private RouteNamesAssignerControlViewModel _returnRoutes;
        private LedSwitchAssignerControlViewModel _insertButton;

        public ManualRoutingGuiViewModel()
        {
            AddChildren(SendRoutes = new RouteNamesAssignerControlViewModel(),
                        ReturnRoutes = new RouteNamesAssignerControlViewModel(),
                        InsertButton = new LedSwitchAssignerControlViewModel());
        }
        /// <summary>
        /// Kept only as a plain internal value: it raises no change notification and is not bound
        /// to any assigner control.
        /// </summary>
        internal string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        public RouteNamesAssignerControlViewModel SendRoutes
        {
            get { return this._sendRoutes; }
            private set => _sendRoutes = value;
        }

        public RouteNamesAssignerControlViewModel ReturnRoutes
        {
            get { return this._returnRoutes; }
            private set => _returnRoutes = value;
        }

        public LedSwitchAssignerControlViewModel InsertButton
        {
            get { return this._insertButton; }
            private set => _insertButton = value;
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The "Insert." prefix is written into each key, so the caller's scope is used
            // directly with no Extend step.
            assignerScope.BuildAssignerControls(new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string>
                {
                    {
                        SendRoutes,
                        "Insert.SendRoutes"
                    },
                    {
                        ReturnRoutes,
                        "Insert.ReturnRoutes"
                    },
                    {
                        InsertButton,
                        "Insert.In"
                    }
                });
        }
    }
}
