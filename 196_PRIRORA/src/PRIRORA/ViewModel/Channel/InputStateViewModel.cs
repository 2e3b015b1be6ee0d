/*
 * Pairs two LED controls in one container and binds them to two names at load time. The
 * single-name constructor derives the second name by appending "TB", while the array constructor
 * takes both names from the caller.
 */
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;
using static PRIRORA.UIFramework.Assigner.Extensions;

namespace PRIRORA.ViewModel.Channel
{
    public class InputStateViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public InputStateViewModel(string controlName)
        {
            // For example, "PhantomLed" yields the names "PhantomLed" and "PhantomLedTB".
            controlNames = new[] { controlName, controlName + "TB" };
            LoadAddinAndDeleteImage();
        }
        public InputStateViewModel(string[] controlNames)
        {
            // The caller's array reference is kept as is. LoadInScope reads indices 0 and 1, so an
            // array shorter than two throws IndexOutOfRangeException at load, and any extra
            // entries are ignored.
            this.controlNames = controlNames;
            LoadAddinAndDeleteImage();
        }

        public LedAssignerControlViewModel FirstInputSourceState { get; set; }
        public LedAssignerControlViewModel SecondInputSourceState { get; set; }

        readonly string[] controlNames = new string[2];

        private void LoadAddinAndDeleteImage()
        {
            AddChildren(
                FirstInputSourceState = new LedAssignerControlViewModel(),
                SecondInputSourceState = new LedAssignerControlViewModel());
        }
        public void LoadInScope(AssignerScope assignerScope) =>
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
               { FirstInputSourceState, controlNames[0] },
               { SecondInputSourceState, controlNames[1] },
            });
    }
}
