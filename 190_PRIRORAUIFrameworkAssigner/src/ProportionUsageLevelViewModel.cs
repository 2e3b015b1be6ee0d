/*
 * Groups two integer assigner controls, a used count and a maximum, under a read-only display
 * name. LoadInScope binds them inside a scope extended with "Usage.": it first loads any scoped
 * children, then builds the two controls under the keys "NumUsed" and "Max". The extended scope is
 * disposed once both steps finish.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;

namespace PRIRORA.UIFramework.Assigner
{
    public class ProportionUsageLevelViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public ProportionUsageLevelViewModel(string name)
        {
            Name = name;

            // The properties are assigned inside the argument list, so the same two instances are
            // both stored on this object and registered as its children.
            AddChildren(
                            NumUsed = new IntAssignerControlViewModel(),
                            Max = new IntAssignerControlViewModel()
                       );
        }

        /// <summary>
        /// Uses an empty name when none is given.
        /// </summary>
        public ProportionUsageLevelViewModel() : this(string.Empty)
        {
        }

        public IntAssignerControlViewModel NumUsed { get; private set; }
        public IntAssignerControlViewModel Max { get; private set; }

        public string Name
        {
            get { return _name; }
            private set 
            {
                _name = value; 
                OnPropertyChanged("Name");
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The using block keeps the extended scope alive only while the children load and the
            // controls are built.
            using (var usageScope = assignerScope.Extend("Usage."))
            {
                LoadAllScopedChildren(usageScope);
                usageScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {NumUsed, "NumUsed"},
                    {Max, "Max"}
                });
            }
        }

        private string _name;

    }
}
