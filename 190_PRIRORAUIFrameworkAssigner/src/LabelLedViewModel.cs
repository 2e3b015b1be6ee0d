/*
 * Pairs a LabelDisplayViewModel with an LED view model as two children of one container. When the
 * LED given is null or not a ViewModel, a new LedAssignerControlViewModel is used instead.
 * LoadInScope asks the scope to build both controls, each keyed to its control name.
 */
namespace PRIRORA.UIFramework.Assigner
{
    using System.Collections.Generic;
    using JetBrains.Annotations;

    /// <summary>
    /// A snapper that has a label for the channel on the form.
    /// </summary>
    public sealed class LabelLedViewModel : ContainerViewModel
    {
        private LabelDisplayViewModel m_Label = new LabelDisplayViewModel();
        private readonly IHasBoolLedStateAndMainColour m_Led;

        public LabelLedViewModel(IHasBoolLedStateAndMainColour ledViewModel)
        {
            // Replace it with a default one if one cannot be found.
            if (ledViewModel == null || !(ledViewModel is ViewModel))
            {
                this.m_Led = new LedAssignerControlViewModel();
            }
            else
            {
                this.m_Led = ledViewModel;
            }

            // This cast cannot yield null, since the constructor only keeps an LED that is a
            // ViewModel.
            this.AddChildren(this.m_Label, this.m_Led as ViewModel);
        }

        public IHasBoolLedStateAndMainColour Led => this.m_Led;

        public LabelDisplayViewModel Label => this.m_Label;

        public void LoadInScope([CanBeNull] AssignerScope assignerScope, [CanBeNull] string labelControlName, [CanBeNull] string ledControlName)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { this.Label, labelControlName },
                { this.Led, ledControlName }
            });
        }
    }
}
