using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
namespace BroadcastEffectsMenu
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode()]
    internal class ProjectOptions {
        
        private static System.Resources.ResourceManager resourceManager;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        internal ProjectOptions() {
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceManager == null)) {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("BroadcastEffectsMenu.ProjectOptions", typeof(ProjectOptions).Assembly);
                    resourceManager = temp;
                }
                return resourceManager;
            }
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
    }
}
