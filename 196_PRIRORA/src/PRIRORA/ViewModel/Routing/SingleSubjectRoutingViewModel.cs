using System;
using System.Windows.Input;

using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Routing.ViewModels;
using PRIRORA.Routing.ViewModels.ResultPicking;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.Routing
{
    /// <summary>
    /// Base class for Routing view models that use a single Subject.
    /// </summary>
    public class SingleSubjectRoutingViewModel : RoutingSubjectRoutingViewModel
    {
        private readonly RegularityDisplayNumberViewModel regularityAndDisplayNumber =
            new RegularityDisplayNumberViewModel();

        public SingleSubjectRoutingViewModel(
                IServiceClientContextProvider contextProvider,
                GroupingMode subjectsGroupingMode = GroupingMode.ByType,
                IProvidesRoutingPointLabel routingPointLabelProvider = null)
            : base(
                new QueryResultsTreeViewModel(IoStyle.None),
                contextProvider,
                subjectsGroupingMode,
                routingPointLabelProvider)
        {
            // A change to the regularity settings runs the queries again so the results match the
            // new subject.
            regularityAndDisplayNumber.ArgumentsChanged += OnArgumentsChanged;
            CreateCommands();
        }

        public ICommand OpenedWindowCommand { get; private set; }

        /// <summary>
        /// Creates a routing command that executes in the OnWindowOpened method.
        /// </summary>
        private void CreateCommands()
        {
            OpenedWindowCommand = new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = OnWindowOpened
            };
        }

        /// <summary>
        /// Sets the routing properties of the SingleSubject with the parameters given.
        /// </summary>
        /// <param name="regularity">The regularity</param>
        /// <param name="regular">The regular</param>
        /// <param name="index">The index of the regularity</param>
        public void SetRoutingProperties(
            AssignerRegularity regularity, int regular, int index)
        {
            // A negative regular value is rejected only by the assertion; it is not clamped.
            PriroraAssert.Assert(regular >= 0);
            regularityAndDisplayNumber.SetArguments(regularity, regular, index);
        }

        /// <summary>
        /// Gets a Subject based on the routingPoint and the Regularity/DisplayNumber.
        /// </summary>
        /// <returns>The new Subject.</returns>
        private Subject CreateSubject()
        {
            return new RoutingSubject(
                regularityAndDisplayNumber.Regularity,
                regularityAndDisplayNumber.DisplayNumber,
                regularityAndDisplayNumber.Index,
                SubjectRoutingPoint);
        }

        /// <summary>
        /// Gets the query results picker with which to find the Subject.
        /// </summary>
        /// <returns>A new SingleSubjectResultPicker.</returns>
        public override IPicksQueryResults GetQueryResultsPicker()
        {
            return new SingleSubjectResultPicker(this);
        }

        public override SubjectStyle SubjectStyle
        {
            get
            {
                return SubjectStyle.Single;
            }
        }

        /// <summary>
        /// Derives whether or not the view model is valid.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                // Both the base checks and the argument check must pass; either one failing
                // disables the view model.
                return base.Enabled && regularityAndDisplayNumber.ArgumentsAreValid;
            }
        }

        protected override SubjectCollection GetSubjects()
        {
            var ioStyle = SubjectRoutingPoint.IoStyle;
            // With no IoStyle there is nothing to query, so an empty collection is returned and no
            // subject is built.
            if (ioStyle == IoStyle.None)
            {
                return SubjectCollection.Empty;
            }

            // Exactly one subject, at position 0, grouped by subject id.
            return new SubjectCollection(
                CreateSubject(),
                ioStyle,
                0,
                GroupingMode.BySubjectId);
        }

        /// <summary>
        /// Validates the given displayNumber with regard to the regularity and displayNumbers.
        /// </summary>
        /// <param name="displayNumber">The displayNumber to validate.</param>
        /// <returns>Whether or not the displayNumber is valid.</returns>
        protected override bool ValidateDisplayNumber(int displayNumber)
        {
            return
                regularityAndDisplayNumber.ValidateDisplayNumber(displayNumber);
        }

        /// <summary>
        /// Forces a new SubjectCollection to be generated when the regularity changes.
        /// </summary>
        /// <param name="sender">Unused</param>
        /// <param name="e">Unused</param>
        private void OnArgumentsChanged(object sender, EventArgs e)
        {
            ReRunQueries();
        }

        /// <summary>
        /// Method for handling CommandParameter object.
        /// </summary>
        /// <param name="parameter">Unused</param>
        private void OnWindowOpened(object parameter)
        {
            // Grouping is forced to subject id each time the window opens, so the single subject
            // is listed on its own.
            DomainGroupingMode = GroupingMode.BySubjectId;
        }
    }
}
